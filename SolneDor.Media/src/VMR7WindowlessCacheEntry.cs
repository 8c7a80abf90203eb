/*
 * Wraps a Video Mixing Renderer 7 filter in windowless mode and runs all of its COM calls on a
 * private MTA worker dispatcher thread. Create builds the filter on that thread under a lock
 * shared by all instances. It sets windowless, off-screen rendering and the border colour, and
 * caches the windowless-control and quality interfaces. A public method called from another thread
 * re-invokes itself on the worker. The display methods wait 500 ms (DisplayModeChanged 1000 ms),
 * and a null result counts as a possible deadlock. Enabled gates the display methods, and
 * Disposing makes most methods return early. Dispose releases the COM objects on the worker, then
 * stops it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using DirectShowLib;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace SolneDor.Media
{
    public class VMR7WindowlessCacheEntry : IDisposable
    {
        #region Fields

        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by every instance, so only one renderer is created and configured at a time.
        /// </summary>
        private static readonly object StaticCreateLock = new object();
        /// <summary>
        /// Set at the start of Dispose; methods check it before dispatching, so late calls return
        /// without touching COM.
        /// </summary>
        private bool Disposing;
        /// <summary>
        /// Makes a repeated Dispose only log and return.
        /// </summary>
        private bool Disposed;
        /// <summary>
        /// False from construction until Enable is called. SetZoom, SetKeepAspectRatio,
        /// UpdateVideoWindow, RepaintVideo, DisplayModeChanged and GetRenderedFrames return false
        /// or 0 while it is false.
        /// </summary>
        private bool Enabled;
        private IVMRWindowlessControl WindowlessControl;
        /// <summary>
        /// Null after Dispose. Methods that check Disposing return before using it, while
        /// GetCurrentImage, which has no such check, ends in its catch and returns null.
        /// </summary>
        private WorkerThreadDispatcher MTAThread = new WorkerThreadDispatcher();
        private IQualProp QualityProperties;
        /// <summary>
        /// Lets the first RepaintVideo failure after a success be logged at debug level, and routes
        /// repeated failures through CheckForError.
        /// </summary>
        private bool RepaintVideoErrorPresent;

        #endregion Fields

        #region Public Constructors

        public VMR7WindowlessCacheEntry()
        {
            Enabled = false;
            MTAThread.SetThreadName("VMR7WorkingThreadDispatcher");
            // Started in the MTA apartment before any COM object exists, so the renderer is
            // created and used there.
            MTAThread.Start(ApartmentState.MTA);
        }

        #endregion Public Constructors

        #region Properties

        /// <summary>
        /// Set by Create and released on the worker in InternalDispose.
        /// </summary>
        public IBaseFilter RendererFilter { get; private set; }

        #endregion Properties

        #region Public Methods

        public void Dispose()
        {
            Enabled = false;
            if (Disposed)
            {
                Log.Info("Dispose", "Already disposed");
                return;
            }
            // Set before release, so calls racing with Dispose return early.
            Disposing = true;
            InternalDispose();
            MTAThread.Stop();
            MTAThread = null;
            Disposed = true;
        }

        public void Enable()
        {
            Enabled = true;
        }

        public void Disable()
        {
            Enabled = false;
        }

        private void InternalDispose()
        {
            // Re-invokes itself synchronously on the worker, so the COM objects are released on
            // the thread that created them.
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                MTAThread.DispatcherInstance.Invoke(InternalDispose);
                return;
            }
            if (WindowlessControl != null)
            {
                Marshal.FinalReleaseComObject(WindowlessControl);
                WindowlessControl = null;
            }
            if (QualityProperties != null)
            {
                Marshal.FinalReleaseComObject(QualityProperties);
                QualityProperties = null;
            }
            if (RendererFilter != null)
            {
                Marshal.FinalReleaseComObject(RendererFilter);
                RendererFilter = null;
            }
        }

        public bool Create()
        {
            // The default factory creates a VideoMixingRenderer COM object; the overload lets a
            // caller supply another factory.
            return Create(() => new VideoMixingRenderer() as IBaseFilter);
        }

        public bool Create(Func<IBaseFilter> baseFilterCreateFunction)
        {
            if (Disposing)
            {
                return false;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                // Waits without a timeout for Create to finish on the worker.
                return MTAThread.DispatcherInstance.Invoke(() => Create(baseFilterCreateFunction));
            }
            try
            {
                int hr;
                lock (StaticCreateLock)
                {
                    RendererFilter = baseFilterCreateFunction();
                    if (RendererFilter == null)
                    {
                        Log.Info("Create", "Create Instance failed");
                        return false;
                    }
                    // Set renderer mode 
                    if (!(RendererFilter is IVMRFilterConfig fileterConfig))
                    {
                        Log.Info("Create", "Get Filter Config Interface failed");
                        return false;
                    }
                    // Windowless mode is set right after creation, before the filter is connected
                    // in a graph, as VMR requires.
                    hr = fileterConfig.SetRenderingMode(VMRMode.Windowless);
                    if (hr < 0)
                    {
                        hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetRenderingMode failed");
                        return false;
                    }

                    // Its result is checked after the lock is released; a failure is only logged
                    // and creation continues.
                    hr = fileterConfig.SetRenderingPrefs(VMRRenderPrefs.ForceOffscreen);
                }
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetRenderingPrefs failed");
                }

                // Get windowless control
                WindowlessControl = RendererFilter as IVMRWindowlessControl;
                if (WindowlessControl == null)
                {
                    Log.Info("Create", "Failed WindowlessControl interface");
                    return false;
                }

                // A failure to set the border colour is only logged.
                hr = SetBackgroundColor();
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetBorderColor failed");
                }
                // Get QualityProperties
                QualityProperties = RendererFilter as IQualProp;
                // Without IQualProp, Create returns false even though RendererFilter and
                // WindowlessControl stay assigned.
                if (QualityProperties == null)
                {
                    Log.Info("Create", "Failed QualityProperties interface");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("Create", "Exception: " + ex);
            }
            return false;
        }

        public bool SetVideoWindow(IntPtr videoWindowHandle)
        {
            if (Disposing)
            {
                Log.Debug("SetVideoWindow", "Already disposing");
                return false;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                // No timeout here, unlike the zoom and repaint methods.
                return MTAThread.DispatcherInstance.Invoke(() => SetVideoWindow(videoWindowHandle));
            }
            try
            {
                // Needs a successful Create; with no windowless control, the resulting exception
                // is caught and false is returned.
                int hr = WindowlessControl.SetVideoClippingWindow(videoWindowHandle);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "SetVideoWindow, SetVideoClippingWindow failed");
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

        public bool SetZoom(int nativeVideoWidth, int nativeVideoHeight, Rect? srcRect, Rect? dstRect)
        {
            if (Disposing)
            {
                return false;
            }
            if (Enabled == false)
            {
                Log.Debug("SetZoom", "Disabled, ignore");
                return false;
            }
            DsRect src;
            DsRect dest;

            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                bool value = false;
                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<bool>(() => SetZoom(nativeVideoWidth, nativeVideoHeight, srcRect, dstRect)), TimeSpan.FromMilliseconds(500));
                if (objValue == null)
                {
                    Log.Warn("SetZoom", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    value = (bool)objValue;
                }
                return value;
            }
            if (!srcRect.HasValue)
            {
                src = new DsRect(0, 0, nativeVideoWidth, nativeVideoHeight);
            }
            else
            {
                // srcRect is a fraction of the native size. For 1920x1080 and a srcRect from
                // (0.25, 0.25) to (0.75, 0.75), the source is left 480, top 270, right 1440,
                // bottom 810.
                src = new DsRect((int)(srcRect.Value.Left * nativeVideoWidth), (int)(nativeVideoHeight * srcRect.Value.Top), (int)(srcRect.Value.Right * nativeVideoWidth), (int)(nativeVideoHeight * srcRect.Value.Bottom));
            }
            if (!dstRect.HasValue)
            {
                // A null destination leaves the current destination rectangle as it is.
                dest = null;
            }
            else
            {
                // dstRect is taken in pixels, with each edge truncated to an integer.
                dest = new DsRect((int)dstRect.Value.Left, (int)dstRect.Value.Top, (int)dstRect.Value.Right, (int)dstRect.Value.Bottom);
            }

            try
            {
                int hr = WindowlessControl.SetVideoPosition(src, dest);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetZoom, Error SetZoom");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("SetZoom", "Exception: " + ex);
            }
            return true;
        }

        public bool SetKeepAspectRatio(bool enable)
        {
            if (Disposing)
            {
                return false;
            }
            if (Enabled == false)
            {
                Log.Debug("SetKeepAspectRatio", "Disabled");
                return false;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                bool value = false;
                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<bool>(() => SetKeepAspectRatio(enable)), TimeSpan.FromMilliseconds(500));
                if (objValue == null)
                {
                    Log.Warn("SetKeepAspectRatio", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    value = (bool)objValue;
                }
                return value;
            }
            try
            {
                // LetterBox keeps the video's aspect ratio and fills the rest with the border
                // colour; None stretches the video to the destination.
                VMRAspectRatioMode aspectRatio = VMRAspectRatioMode.LetterBox;
                if (!enable)
                {
                    aspectRatio = VMRAspectRatioMode.None;
                }
                int hr = WindowlessControl.SetAspectRatioMode(aspectRatio);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetKeepAspectRatio, Error SetKeepAspectRatio");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("SetKeepAspectRatio", "Exception: " + ex);
            }
            return false;
        }
        public bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (Disposing)
            {
                Log.Debug("UpdateVideoWindow", "Already disposing");
                return false;
            }
            if (Enabled == false)
            {
                Log.Debug("UpdateVideoWindow", "not enabled, ignore");
                return false;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                bool value = false;
                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<bool>(() => UpdateVideoWindow(handleWindow, rect)), TimeSpan.FromMilliseconds(500));
                if (objValue == null)
                {
                    Log.Warn("UpdateVideoWindow", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    value = (bool)objValue;
                }
                return value;
            }
            if (WindowlessControl == null)
            {
                return false;
            }

            // A null source keeps the current source rectangle; only the destination is taken from
            // rect. No try block here, so exceptions from the call are not caught.
            int hr = WindowlessControl.SetVideoPosition(null, new DsRect(rect));
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "UpdateVideoWindow, Error UpdateVideoWindow");
                return false;
            }
            return true;
        }

        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (Disposing)
            {
                Log.Debug("RepaintVideo", "Already disposing");
                return false;
            }
            if (Enabled == false)
            {
                Log.Debug("RepaintVideo", "not enabled, return false");
                return false;
            }

            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                bool value = false;

                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<bool>(() => RepaintVideo(handleWindow, handleDC)), TimeSpan.FromMilliseconds(500));
                if (objValue == null)
                {
                    Log.Warn("RepaintVideo", "possible Deadlock detected, aborted operation");
                    
                }
                else
                {
                    value = (bool)objValue;
                }
                return value;
            }
            try
            {
                if (WindowlessControl == null)
                {
                    return false;
                }
                int hr = WindowlessControl.RepaintVideo(handleWindow, handleDC);
                if (hr < 0)
                {
                    // The first failure after a success is logged at debug level with the error
                    // text; only repeated failures go through CheckForError.
                    if (RepaintVideoErrorPresent)
                    {
                        hr = DSHelper.CheckForError(hr, "RepaintVideo, Error RepaintVideo");
                    }
                    else
                    {
                        string str = DirectShowLib.DES.DESError.GetErrorText(hr);
                        Log.Debug("CheckForError", "RepaintVideo, Error RepaintVideo: " + str + "HRESULT: " + hr);
                    }
                    RepaintVideoErrorPresent = true;
                    return false;
                }
                RepaintVideoErrorPresent = false;
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("RepaintVideo", "Exception: " + ex);
            }
            return false;
        }

        public bool DisplayModeChanged()
        {
            if (Disposing)
            {
                Log.Info("DisplayModeChanged", "Already disposing");
                return false;
            }
            if (Enabled == false)
            {
                return false;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                bool value = false;
                // Allows twice as long as the other timed calls.
                TimeSpan timespan = TimeSpan.FromMilliseconds(1000);

                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<bool>(() => DisplayModeChanged()), timespan);
                if (objValue == null)
                {
                    Log.Warn("DisplayModeChanged", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    value = (bool)objValue;
                }
                return value;
            }
            try
            {
                if (WindowlessControl == null)
                {
                    return false;
                }
                int hr = WindowlessControl.DisplayModeChanged();
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "DisplayModeChanged, Error DisplayModeChanged");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("DisplayModeChanged", "Exception: " + ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the frames drawn so far. It returns 0 when disposing, disabled, lacking
        /// IQualProp, or after an exception, and -1 when the call fails or the invoke times out.
        /// </summary>
        public long GetRenderedFrames()
        {
            if (Disposing)
            {
                Log.Debug("GetRenderedFrames", "Already disposing");

                return 0;
            }
            if (Enabled == false)
            {
                Log.Debug("GetRenderedFrames", "not enabled, return 0");

                return 0;
            }
            if (MTAThread.DispatcherInstance.CheckAccess() == false)
            {
                long value = -1;

                object objValue = MTAThread.DispatcherInstance.Invoke(new Func<long>(() => GetRenderedFrames()), TimeSpan.FromMilliseconds(500));
                if (objValue == null)
                {
                    Log.Warn("GetRenderedFrames", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    value = (long)objValue;
                }
                return value;
            }
            try
            {
                if (QualityProperties == null)
                {
                    return 0;
                }

                int iNumDrops = 0;
                // Despite the variable's name, this reads frames drawn, not frames dropped.
                int hr = QualityProperties.get_FramesDrawn(out iNumDrops);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "GetRenderedFrames, get_FramesDrawn failed");
                    return -1;
                }

                return iNumDrops;
            }
            catch (Exception ex)
            {
                Log.Info("GetRenderedFrames", "Exception: " + ex);
            }

            return 0;
        }

        public BitmapSource GetCurrentImage()
        {
            try
            {
                // No Disposing or Enabled check, and the invoke waits without a timeout.
                if (MTAThread.DispatcherInstance.CheckAccess() == false)
                {
                    return MTAThread.DispatcherInstance.Invoke(() => GetCurrentImage());
                }
                if (WindowlessControl == null)
                {
                    return null;
                }
                IntPtr pDib;
                // On success pDib points to a packed DIB: a BITMAPINFOHEADER followed by the
                // pixels, in memory the caller frees with CoTaskMemFree.
                int hr = WindowlessControl.GetCurrentImage(out pDib);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }
                if (pDib == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }
                if (pDib != IntPtr.Zero)
                {
                    var bmi = new BitmapInfoHeader();
                    Marshal.PtrToStructure(pDib, bmi);

                    // Pixel data is taken to start right after the header, bmi.Size bytes in, with
                    // no colour table between.
                    IntPtr pData = new IntPtr(pDib.ToInt64() + bmi.Size);

                    System.Drawing.Imaging.PixelFormat pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                    // Bit counts other than 24 and 32 fall back to 24 bits per pixel and are
                    // logged.
                    switch (bmi.BitCount)
                    {
                        case 24: pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb; break;
                        case 32: pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb; break;
                        default:
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " + bmi.BitCount);
                            break;
                    }

                    // The stride is rounded up to a multiple of four bytes, as in DIB rows; for
                    // example, 24-bit at 641 wide gives 1924 bytes. The Bitmap wraps pDib's memory
                    // without copying it, so the conversion must happen before that memory goes
                    // away.
                    var bitmap = new Bitmap(bmi.Width, bmi.Height, ((bmi.BitCount * bmi.Width + 31) / 32) * 4, pixelFormat, pData);
                    // DIB rows are stored bottom-up; Rotate180FlipX amounts to a vertical flip,
                    // which turns the image upright.
                    bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                    BitmapSource cachedImage = ImageProcessing.ConvertBitmapToBitmapSource(bitmap);
                    cachedImage.Freeze();
                    // Freed only after the conversion, because the Bitmap reads the pixels in
                    // place.
                    Marshal.FreeCoTaskMem(pDib);
                    return cachedImage;
                }
            }
            catch (Exception ex)
            {
                Log.Info("GetCurrentImage", "Exception: " + ex);
            }
            return null;
        }

        private int SetBackgroundColor()
        {
            // Stays 0 (black) when no background colour is configured.
            int border = 0;
            string backgroundcolorhtml = ConfigurationManager.Conf.GridElementBackgroundColorAsHtml;
            if (!string.IsNullOrWhiteSpace(backgroundcolorhtml))
            {
                Color c = ColorTranslator.FromHtml(backgroundcolorhtml);
                // Packed as a Win32 COLORREF, 0x00BBGGRR; for example, "#336699" gives 0x996633.
                border = (int)c.B << 16 | (int)c.G << 8 | (int)c.R;
            }
            return WindowlessControl.SetBorderColor(border);
        }

        #endregion Public Methods
    }
}
