/*
 * Holds one VMR9 video renderer filter in windowless mode, together with its windowless-control
 * and quality-property interfaces, and runs every COM call on one dedicated MTA worker thread.
 * Each method that touches these interfaces first checks whether it is on that thread's
 * dispatcher; if not, it re-invokes itself there and blocks until the result comes back. Create
 * must succeed before the other calls have interfaces to work on. Enable and Disable gate zoom,
 * aspect-ratio, window-position, repaint, display-mode and frame-count calls. Dispose releases the
 * COM objects on the worker thread and then stops that thread.
 */
using SolneDor.Base;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using DirectShowLib;

namespace SolneDor.Media
{
    //This class holds the VMR9 Filter and is ready to use, created
    public class VMR9WindowlessCacheEntry : IDisposable
    {
        /// <summary>
        /// One logger shared by all entries, named after the declaring type.
        /// </summary>
        private static readonly ILogger Log =
             LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set at the start of Dispose. From then on Create, SetVideoWindow, SetZoom and
        /// SetKeepAspectRatio return false instead of calling into COM.
        /// </summary>
        private bool _disposing = false;
        private bool _disposed = false;

        /// <summary>
        /// Starts false and is set only by Enable. While false, SetZoom, SetKeepAspectRatio,
        /// UpdateVideoWindow, RepaintVideo and DisplayModeChanged return false, and
        /// GetRenderedFrames returns 0.
        /// </summary>
        private bool _enabled = false;

        //members needed for access to the filters
        //must be set externally with create method
        public IBaseFilter RendererFilter { get; private set; }
        /// <summary>
        /// Obtained in Create by casting RendererFilter. It stays null until Create reaches that
        /// step, which is why several methods test it before use.
        /// </summary>
        private IVMRWindowlessControl9 _windowlessControl;
        /// <summary>
        /// Source of the drawn-frame counter read by GetRenderedFrames. Like the windowless
        /// control, it is queried from RendererFilter in Create.
        /// </summary>
        private IQualProp _qualityProperties;

        /// <summary>
        /// The dispatcher of this thread owns every COM call made by this class. The constructor
        /// starts it, and Dispose stops it and clears the field.
        /// </summary>
        private WorkerThreadDispatcher _mtaThread = new WorkerThreadDispatcher();


        public VMR9WindowlessCacheEntry()
        {
            _enabled = false;
            // The thread is started here so that Create can marshal onto it immediately after
            // construction.
            _mtaThread.Start(ApartmentState.MTA);
        }

        /// <summary>
        /// Clears the enabled flag first so that calls already waiting to run see the entry as
        /// disabled. A second call only logs and returns.
        /// </summary>
        public void Dispose()
        {
            _enabled = false;

            if (_disposed)
            {
                Log.Info("Dispose", "Already disposed");
                return;
            }
            // Set before releasing, so calls that are marshalled onto the worker thread after this
            // point return false early.
            _disposing = true;
            InternalDispose();
            // The thread must be stopped only after InternalDispose, because InternalDispose runs
            // on this thread's dispatcher.
            _mtaThread.Stop();
            _mtaThread = null;
            _disposed = true;
        }

        private void InternalDispose()
        {
            // Invoke runs the same method synchronously on the worker thread, where CheckAccess
            // succeeds and the release steps below execute.
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                _mtaThread.DispatcherInstance.Invoke(() => { InternalDispose(); });
                return;
            }

            // FinalReleaseComObject drops every reference the runtime wrapper holds. The
            // interfaces queried in Create are released first and the filter itself last.
            if (_windowlessControl != null)
            {
                Marshal.FinalReleaseComObject(_windowlessControl);
                RendererFilter = null;
            }
          
            if (_qualityProperties != null)
            {
                Marshal.FinalReleaseComObject(_qualityProperties);
                RendererFilter = null;
            }

            if (RendererFilter != null)
            {
                Marshal.FinalReleaseComObject(RendererFilter);
                RendererFilter = null;
            }
        }


        //On pause should be disabled before disconnecting the VMR9, afterwards reenabled
        public void Enable()
        {
            _enabled = true;
        }

        //On pause should be disabled before disconnecting the VMR9, afterwards reenabled
        public void Disable()
        {
            _enabled = false;
        }


        /// <summary>
        /// Builds a fresh VMR9 COM object on the worker thread, switches it to windowless mode and
        /// queries the two interfaces this class uses. It returns false at the first step that
        /// fails. Fields already set by then are left for Dispose to release, which is what the
        /// factory does when Create fails.
        /// </summary>
        public bool Create()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return Create();
                });
            }

            // An entry that is being disposed never creates a new filter.
            if(_disposing)
            {
                return false;
            }

            try
            {
                //create new instances of VMR9 and fetch interfaces
                RendererFilter = (IBaseFilter)new VideoMixingRenderer9();
                if (RendererFilter == null)
                {
                    Log.Info("Create", "Create Instance failed");
                    return false;
                }

                //get the FilterConfig interface, toggles the VMR Mode
                var mode = RendererFilter as IVMRFilterConfig9;
                if (mode == null)
                {
                    Log.Info("Create", "Get Filter Config Interface failed");
                    return false;
                }

                // Windowless mode is chosen here, before the filter is added to a graph and
                // connected. A negative HRESULT means failure.
                var hr = mode.SetRenderingMode(VMR9Mode.Windowless);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetRenderingMode failed");
                    return false;
                }

                //query interface to enable rendering
                _windowlessControl = RendererFilter as IVMRWindowlessControl9;
                if (_windowlessControl == null)
                {
                    Log.Info("Create", "Failed WindowlessControl interface");
                    return false;
                }

                _qualityProperties = RendererFilter as IQualProp;
                if (_qualityProperties == null)
                {
                    Log.Info("Create", "Failed QualityProperties interface");
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                Log.Info("Create", "Exception: " + ex);
            }


            return false;
        }



        /// <summary>
        /// Tells the filter which window to clip and draw into. The window handle comes from the
        /// renderer's video window.
        /// </summary>
        public bool SetVideoWindow(IntPtr videoWindowHandle)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return SetVideoWindow(videoWindowHandle);
                });
            }

            if(_disposing)
            {
                return false;
            }

            try
            {
                //set the VideoWindow (only used in Display mode=windowless)
                var hr = _windowlessControl.SetVideoClippingWindow(videoWindowHandle);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetVideoWindow, SetVideoClippingWindow failed");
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
        /// Sets which part of the native frame is shown and where it is placed. srcRect is given in
        /// fractions of the frame, and dstRect in window pixels.
        /// </summary>
        public bool SetZoom(int nativeVideoWidth, int nativeVideoHeight, Rect? srcRect, Rect? dstRect)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return SetZoom(nativeVideoWidth, nativeVideoHeight, srcRect, dstRect);
                });
            }

            if (_disposing)
            {
                return false;
            }

            // Zoom is ignored while the entry is disabled, for example while it sits back in the
            // factory pool.
            if(_enabled == false)
            {
                return false;
            }

            DsRect nativeRect;
            // Without a source rectangle, the whole native frame is used.
            if (!srcRect.HasValue)
            {
                nativeRect = new DsRect(0, 0, nativeVideoWidth, nativeVideoHeight);
            }
            else
            {
                // Fractions are scaled to native pixels and truncated. For example, with a
                // 1920x1080 frame and srcRect (0.25, 0, 0.75, 0.5), this gives left 480, top 0,
                // right 1440, bottom 540.
                nativeRect = new DsRect((int)(srcRect.Value.Left * nativeVideoWidth), (int)(nativeVideoHeight * srcRect.Value.Top),
                    (int)(srcRect.Value.Right * nativeVideoWidth), (int)(nativeVideoHeight * srcRect.Value.Bottom));
            }

            DsRect rect;
            if (!dstRect.HasValue)
            {
                // A null destination is passed through to SetVideoPosition, so only the source
                // rectangle is changed.
                rect = null;
            }
            else
            {
                // The destination coordinates are truncated to whole pixels. DsRect takes left,
                // top, right and bottom, not a width and height.
                rect = new DsRect((int)dstRect.Value.Left, (int)dstRect.Value.Top, (int)dstRect.Value.Right, (int)dstRect.Value.Bottom);
            }

            try
            {
                //set the source rectangle of video that is to be used and position within destination
                var hr = _windowlessControl.SetVideoPosition(nativeRect, rect);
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

        /// <summary>
        /// true maps to letterboxing, which keeps the video's proportions inside the destination;
        /// false maps to None, which stretches the video to fill it.
        /// </summary>
        public bool SetKeepAspectRatio(Boolean enable)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return SetKeepAspectRatio(enable);
                });
            }

            try
            {
                if (_disposing)
                {
                    return false;
                }

                if (_enabled == false)
                {
                    return false;
                }

                VMR9AspectRatioMode mode = VMR9AspectRatioMode.LetterBox;
                if (enable == false)
                {
                    mode = VMR9AspectRatioMode.None;
                }

                var hr = _windowlessControl.SetAspectRatioMode(mode);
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


        /// <summary>
        /// Moves the video's destination rectangle to rect and leaves the source rectangle
        /// unchanged (null). handleWindow is not used here.
        /// </summary>
        public bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return UpdateVideoWindow(handleWindow, rect);
                });
            }

            // Unlike the other setters, this one checks for a missing control instead of the
            // disposing flag.
            if (_windowlessControl == null)
            {
                return false;
            }

            if (_enabled == false)
            {
                return false;
            }

            //syncronize the video and the window: video is blittered to a window, which allows us to have sibling windows on top of it.
            var r = new DsRect(rect);

            var hr = _windowlessControl.SetVideoPosition(null, r);
            if (hr < 0)
            {
                DSHelper.CheckForError(hr, "UpdateVideoWindow, Error UpdateVideoWindow");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Asks the filter to redraw the current frame onto the given window and device context.
        /// </summary>
        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return RepaintVideo(handleWindow, handleDC);
                });
            }

            try
            {
                //invalid need a repaint:
                if (_enabled == false)
                {
                    return false;
                }

                //reason: race condition, during start this can be null
                if (_windowlessControl == null)
                {
                    return false;
                }

                //repaint the video on the window
                var hr = _windowlessControl.RepaintVideo(handleWindow, handleDC);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "RepaintVideo, Error RepaintVideo");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("RepaintVideo", "Exception: " + ex);
            }
            return false;
        }

        /// <summary>
        /// Forwards a display-mode change to the filter.
        /// </summary>
        public bool DisplayModeChanged()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return DisplayModeChanged();
                });
            }

            try
            {
                if (_enabled == false)
                {
                    return false;
                }

                if (_windowlessControl == null)
                {
                    return false;
                }

                //discard vmr9 rendering device (reinitialisation will occur automatically)
                var hr = _windowlessControl.DisplayModeChanged();
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "DisplayModeChanged, Error DisplayModeChanged");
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
        /// Reads the drawn-frame count from the quality interface. It returns 0 when disabled or
        /// when an exception occurs, and -1 when the HRESULT reports failure.
        /// </summary>
        public long GetRenderedFrames()
        {
           
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() =>
                {
                    return GetRenderedFrames();
                });
            }

            try
            {
                //not created or enabled
                if (_enabled == false)
                {
                    return 0;
                }

                int dropped = 0;
                var hr = _qualityProperties.get_FramesDrawn(out dropped);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetRenderedFrames, get_FramesDrawn failed");
                    return -1;
                }
                return dropped;
            }
            catch (Exception ex)
            {
                Log.Info("GetRenderedFrames", "Exception: " + ex);
            }
            return 0;
        }


        /// <summary>
        /// Copies the frame currently shown into a frozen BitmapSource. This runs whether or not
        /// the entry is enabled. It returns null when there is no control, when the call fails, or
        /// when the returned pointer is zero.
        /// </summary>
        public BitmapSource GetCurrentImage()
        {
            try
            {
                if (!_mtaThread.DispatcherInstance.CheckAccess())
                {
                    return _mtaThread.DispatcherInstance.Invoke(() =>
                    {
                        return GetCurrentImage();
                    });
                }

                if (_windowlessControl == null)
                {
                    return null;
                }

                IntPtr ip;
                var hr = _windowlessControl.GetCurrentImage(out ip);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }

                // A zero pointer is only logged here; the check below then skips conversion, and
                // the method returns null.
                if (ip == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }

                if (ip != IntPtr.Zero)
                {
                    //Note: GetCurrentImage returns a packed DIB with origin at bottom left instead of top left (pitch is negative).
                    BitmapInfoHeader bih = new BitmapInfoHeader();

                    Marshal.PtrToStructure(ip, bih);

                    // The pixel data starts right after the header, at an offset of bih.Size bytes
                    // from the start of the packed DIB.
                    var bits = new IntPtr(ip.ToInt64() + bih.Size);

                    PixelFormat pixelFormat;

                    switch (bih.BitCount)
                    {
                        case 24:  pixelFormat = PixelFormat.Format24bppRgb;  break;
                        case 32:  pixelFormat = PixelFormat.Format32bppRgb;  break;
                        // Bit depths other than 24 and 32 are logged and read as 24-bit.
                        default:  pixelFormat = PixelFormat.Format24bppRgb;  Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " + bih.BitCount);
                            break;
                    }

                  
                    //create bitmap
                    var bitmap = new Bitmap(bih.Width, bih.Height, (bih.BitCount * bih.Width + 31) / 32 * 4, pixelFormat, bits);

                    // Rotating 180° and then flipping on X amounts to a vertical flip. This turns
                    // the DIB's bottom-up rows into top-down order.
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);


                    BitmapSource bitmapSource;
                    // The Bitmap reads straight from the native buffer, so it is disposed and the
                    // buffer freed only after the conversion here.
                    bitmapSource = ImageProcessing.ConvertBitmapToBitmapSource(bitmap);

                    // Freezing lets the image be used on a thread other than this worker thread.
                    bitmapSource.Freeze();

                    bitmap.Dispose();
                    Marshal.FreeCoTaskMem(ip);

                    return bitmapSource;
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
