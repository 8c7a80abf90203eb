using System;
using System.Drawing;
using System.Drawing.Imaging;
using DirectShowLib;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using System.Windows.Threading;
using System.Threading;


namespace SolneDor.Media
{
    /// <summary>
    /// Wraps one VMR7 renderer filter in windowless mode together with its own MTA worker thread.
    /// Every call that touches the COM interfaces is marshalled onto that thread, so the filter is
    /// created and driven from one apartment.
    /// </summary>
    public class VMR7CacheEntry : IDisposable
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// Filters
        public IBaseFilter RendererFilter { get; private set; }
        /// Renderer controler
        private IVMRWindowlessControl WindowlessControl;
        private IQualProp QualityProperties;

        /// <summary>
        /// Each entry owns its worker thread. Dispose stops it and sets this field to null, so an
        /// entry must not be used after Dispose.
        /// </summary>
        private WorkerThreadDispatcher MTAThread = new WorkerThreadDispatcher();

        /// <summary>
        /// Create MTA Thread to avoid deadlocks
        /// </summary>
        public VMR7CacheEntry()
        {
            MTAThread.Start(ApartmentState.MTA);
        }

        /// <summary>
        /// Destroy VideoRenderer VMR7
        /// </summary>
        public void Dispose()
        {
            // The worker thread is stopped before the COM object is released. After this the
            // Dispatcher is unreachable, and any later call that checks MTAThread throws a
            // NullReferenceException.
            this.MTAThread.Stop();
            this.MTAThread = null;

            if (RendererFilter != null)
            {
                // FinalReleaseComObject drops every runtime callable wrapper reference.
                // WindowlessControl and QualityProperties are casts of the same object, so they
                // become unusable as well.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(RendererFilter);
                RendererFilter = null;
            }
        }

        /// <summary>
        /// Create and initialize a VideoMixingRenderer 7 in Windowless mode
        /// </summary>
        /// <returns>True if success, false otherwise.</returns>
        public bool Create()
        {
            int hr = 0;
            try
            {

                // Get the IBaseFilter for the VideoMixingRenderer
                IBaseFilter vmr = (IBaseFilter)Activator.CreateInstance(typeof(VideoMixingRenderer));
                IVMRFilterConfig IVMRConfig = (IVMRFilterConfig)vmr;
                // Windowless mode has to be set before the filter is connected in a graph. That is
                // why Create runs before the factory hands the entry out.
                hr = IVMRConfig.SetRenderingMode((VMRMode)VMRMode.Windowless);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowed, SetRenderingMode failed");
                    return false;
                }
                // Both interfaces are taken from the same filter object. These casts throw
                // InvalidCastException if the object lacks them, and the catch below turns that
                // into a false return.
                this.WindowlessControl = (IVMRWindowlessControl)vmr;

                this.QualityProperties = (IQualProp)vmr;
                this.RendererFilter = vmr;
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("CreateVideoMixingRenderer7", "Exception: " + ex);
            }
            return false;
        }

        /// <summary>
        /// Sets the clipping window that VMR7 draws into. It must be called before the filter is
        /// added to the graph. The call is marshalled to the MTA thread, and Dispatcher.Invoke
        /// blocks the caller until it completes.
        /// </summary>
        public bool SetVideoWindow(IntPtr videoWindowHandle)
        {
            int hr = 0;
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (bool)this.MTAThread.Dispatcher.Invoke(new Func<bool>(
                    delegate()
                    {
                        return this.SetVideoWindow(videoWindowHandle);
                    }
                    ), new object[] { });
            }

            try
            {
                // Unlike the other members, there is no null check here. If Create failed, the
                // NullReferenceException is caught and the method returns false.
                hr = WindowlessControl.SetVideoClippingWindow(videoWindowHandle);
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

        /// <summary>
        /// Gets the native size of the video at the time of the call.
        /// </summary>
        /// <returns>The size of the of the video or -1,-1</returns>
        public Size GetNativeWindowSizes()
        {
            int hr = 0;

            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (Size)this.MTAThread.Dispatcher.Invoke(new Func<Size>(
                    delegate()
                    {
                        return this.GetNativeWindowSizes();
                    }
                    ), new object[] { });
            }

            try
            {
                int width;
                int height;
                int arWidth;
                int arHeight;
                hr = WindowlessControl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "GetNativeWindowSizes, Error GetNativeVideoSize");
                    return new Size(-1, -1);
                }
                // The native pixel width and height are returned. The aspect-ratio pair is not used.
                return new Size(width, height);
            }
            catch (Exception ex)
            {
                Log.Info("GetNativeWindowSizes", "Exception: " + ex);
            }
            return new Size(-1, -1);
        }

        /// <summary>
        /// Enables or disables maintaining the aspect ratio of the video. The filter graph must be in the stopped or paused state.
        /// </summary>
        /// <param name="enable">If TRUE, maintaining the aspect ratio of the video is enabled; FALSE means disabled.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool SetKeepAspectRatio(bool enable)
        {
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (bool)this.MTAThread.Dispatcher.Invoke(new Func<bool>(
                    delegate()
                    {
                        return this.SetKeepAspectRatio(enable);
                    }
                    ), new object[] { });
            }

            // LetterBox keeps the ratio by adding bars inside the destination rectangle. None
            // stretches the video to fill it.
            VMRAspectRatioMode ARMode =  VMRAspectRatioMode.LetterBox;
            if (!enable)
                 ARMode = VMRAspectRatioMode.None;
            // There is no null check on WindowlessControl, and no try/catch. A failed Create
            // therefore throws out of this method, across the Invoke, and into the caller.
            int hr = WindowlessControl.SetAspectRatioMode(ARMode);
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, Error adding filter");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the window where the video is drawn.
        /// </summary>
        /// <param name="handleWindow">Handle to the window</param>
        /// <param name="rect">Rectangle to draw the video</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool UpdateVideoWindow(IntPtr handleWindow, System.Drawing.Rectangle rect)
        {
            int hr = 0;
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (bool)this.MTAThread.Dispatcher.Invoke(new Func<bool>(
                    delegate()
                    {
                        return this.UpdateVideoWindow(handleWindow, rect);
                    }
                    ), new object[] { });
            }

            // Set the position on the renderer
            if (this.WindowlessControl == null)
            {
                return false;
            }

            // The rectangle is in client coordinates of the clipping window. The source rectangle
            // is passed as null, so the whole video frame is used.
            DsRect destinationRect = new DsRect(rect);
            hr = this.WindowlessControl.SetVideoPosition(null, destinationRect);
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, Error adding filter");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the window an opportunity to repaint its image when the renderer is in windowless mode.
        /// </summary>
        /// <param name="handleWindow">The handle to the window that was repainted.</param>
        /// <param name="handleDC">The device context of the window.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            int hr = 0;
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (bool)this.MTAThread.Dispatcher.Invoke(new Func<bool>(
                    delegate()
                    {
                        return this.RepaintVideo(handleWindow, handleDC);
                    }
                    ), new object[] { });
            }

            if (this.WindowlessControl == null)
            {
                return false;
            }

            // Must be called from the host window's WM_PAINT handling with that window's DC.
            // Otherwise the windowless renderer leaves stale pixels.
            hr = this.WindowlessControl.RepaintVideo(handleWindow, handleDC);
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, Error adding filter");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Notifies the windowless renderer of a change of resolution.
        /// </summary>
        /// <returns>True if success, false otherwise.</returns>
        public bool DisplayModeChanged()
        {
            int hr = 0;
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (bool)this.MTAThread.Dispatcher.Invoke(new Func<bool>(
                    delegate()
                    {
                        return this.DisplayModeChanged();
                    }
                    ), new object[] { });
            }

            if (this.WindowlessControl == null)
            {
                return false;
            }

            hr = this.WindowlessControl.DisplayModeChanged();
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, Error adding filter");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Gets the number of frames drawn since streaming started
        /// </summary>
        /// <returns>Number Frames rendered</returns>
        public long GetRenderedFrames()
        {
            if (!this.MTAThread.Dispatcher.CheckAccess())
            {
                return (long)this.MTAThread.Dispatcher.Invoke(new Func<long>(
                    delegate()
                    {
                        return this.GetRenderedFrames();
                    }
                    ), new object[] { });
            }

            int hr = 0;
            int FramesDrawn = 0;
            // The value comes from IQualProp as an int and is widened to long. It counts frames
            // since streaming started, not for the lifetime of the filter.
            hr = QualityProperties.get_FramesDrawn(out FramesDrawn);
            if (hr < 0)
            {
                hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowless, get_FramesDrawn failed");
                return -1;
            }
            return FramesDrawn;
        }


        /// <summary>
        /// Documented Not implemented for VMR7
        /// </summary>
        /// <returns></returns>
        public bool SendFrameToRenderer(MediaFrame frame)
        {
            Log.Info("SendFrameToRenderer", "SendFrameToRenderer not implemented yet for VMR7_windowless");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the current image of the video player.
        /// Hint: Freeze the image before you use it.
        /// </summary>
        /// <returns>Bitmapsource of size BMP</returns>
        public BitmapSource GetCurrentImage()
        {
            try
            {
                if (!this.MTAThread.Dispatcher.CheckAccess())
                {
                    // The try encloses the marshalled call, so exceptions raised on the worker
                    // thread and rethrown by Invoke are also logged and yield null.
                    return (BitmapSource)this.MTAThread.Dispatcher.Invoke(new Func<BitmapSource>(
                        delegate()
                        {
                            return this.GetCurrentImage();
                        }
                        ), new object[] { });
                }

                IntPtr pointerBitmapData;
                if (WindowlessControl == null)
                {
                    return null;
                }

                // The returned buffer is a packed DIB: a BITMAPINFOHEADER followed by the pixels.
                // It is allocated by the renderer.
                int hr = WindowlessControl.GetCurrentImage(out pointerBitmapData);
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }
                /// because time to make copy of data is not known before Marshal.PtrToStructure
                /// it may be, that at the same time this image is changed, so check the pointer
                //  not that this is a safe strategy
                if (pointerBitmapData == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }
                if (pointerBitmapData != IntPtr.Zero)
                {
                    /// To create a bitmap from this you have to be careful since the 
                    /// structure you got back may be different than a normal bitmapstructure
                    var header = new BitmapInfoHeader();
                    System.Runtime.InteropServices.Marshal.PtrToStructure(pointerBitmapData, header);

                    // Pixels start right after the header, offset by header.Size bytes (normally
                    // 40). No color table is skipped, which is only correct for 24 and 32 bpp.
                    IntPtr pointerFirstPixelBitmapData = new IntPtr(pointerBitmapData.ToInt64() + header.Size);
                    PixelFormat format;
                    switch (header.BitCount)
                    {
                        case 24:
                            format = PixelFormat.Format24bppRgb;
                            break;
                        case 32:
                            format = PixelFormat.Format32bppRgb;
                            break;
                        default:
                            format = PixelFormat.Format24bppRgb;
                            Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " + header.BitCount);
                            break;
                    }
                    // The stride is rounded up to a multiple of four bytes, as in DIB rows. For
                    // 24 bpp, a width of 641 gives 1924.
                    Bitmap image = new Bitmap(header.Width, header.Height, ((header.BitCount * header.Width + 31) / 32) * 4, format, pointerFirstPixelBitmapData);
                    // DIB rows are stored bottom-up. Rotate180 combined with FlipX equals a
                    // vertical flip, which puts the image upright.
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    BitmapSource result = ImageProcessing.CreateBitmapSourceFromBitmap(image);
                    // Freezing makes the result usable from the UI thread even though it was
                    // created on the MTA worker thread.
                    result.Freeze();
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pointerBitmapData);
                    return result;
                    /// once again: Without freezing the source don't use image 
                    /// without copy image is unsafe, because in memory order could be changed
                }
            }
            catch (Exception ex)
            {
                Log.Info("GetCurrentImage", "Exception: " + ex);
            }
            return null;
        }

        private long GetFrameCount()
        {
            return GetRenderedFrames();
        }
    }
}
