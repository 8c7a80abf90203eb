/*
 * Connects a pooled VMR9 windowless entry to a DirectShow graph and to a video window supplied by
 * the view model. Create borrows an entry from the factory, prepares and enables it, points it at
 * the window, adds its filter to the graph and sets the first position. Configure then computes
 * the displayed video size and clears the reference clock. Zoom, aspect ratio, repaint,
 * display-mode and snapshot calls are forwarded to the entry once the renderer has one and is not
 * disposing. Dispose disables the entry and returns it to the factory for reuse instead of
 * destroying it.
 */
using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.DirectShowRenderer;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolneDor.Media
{
    public class VMR9WindowlessRenderer : Renderer, IDisposable
    {
        private static readonly ILogger Log =
            LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Borrowed from the factory in Create and handed back in Dispose. It is null before Create
        /// and after Dispose.
        /// </summary>
        private VMR9WindowlessCacheEntry _vmr9;
        private DSVideoWindow _dsVideoWindow;
        /// <summary>
        /// Defaults to true and is applied to the entry during Create.
        /// </summary>
        private bool _keepAspectRatioProperty = true;
        /// <summary>
        /// Stays -1 until Create succeeds. It is used for zoom scaling and for the aspect-ratio
        /// calculation.
        /// </summary>
        private int _nativeVideoWidth = -1;
        private int _nativeVideoHeight = -1;
        private RenderWindowViewModel _renderWindowViewModel;

        #region Constructor

        public VMR9WindowlessRenderer(RenderWindowViewModel renderWindowViewModel)
        {
            _renderWindowViewModel = renderWindowViewModel;
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (Disposed)
                {
                    Log.Info("Dispose", "Already disposed");
                    return;
                }
                // Set first, so forwarded calls return false while the entry is being handed back.
                Disposing = true;
               
                if (_vmr9 != null)
                {
                    // Disabling before queuing keeps the entry inert until the next renderer calls
                    // Enable.
                    _vmr9.Disable();
                    VMR9WindowlessFactory.GetInstance().PutBackItem(_vmr9);
                    _vmr9 = null;
                }
                Disposed = true;
            }
            catch (Exception ex)
            {
                Log.Info("Dispose", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Creates the VMR9 inside the filter graph.
        /// </summary>
        public override bool Create(IFilterGraph2 graph, ref IPin outputPin, int videoWith, int videoHeight)
        {
            try
            {
                // If a later step fails, the borrowed entry stays in _vmr9, and Dispose returns it
                // to the pool.
                _vmr9 = VMR9WindowlessFactory.GetInstance().GetItem();
                if (_vmr9 == null)
                {
                    Log.Info("Create", "VMR9Factory can't create VMR9Item.");
                    return false;
                }

                _dsVideoWindow = _renderWindowViewModel.CreateDsVideoWindow(this);
                if (_dsVideoWindow == null)
                {
                    Log.Info("Create", "RenderviewModel can't create DSVideoWindow");
                    return false;
                }

             
                int width = -1;
                int height = -1;
                // Fills width and height with the window's current size. A hidden grid object is
                // logged separately from other failures.
                if (!_renderWindowViewModel.TryGetValidWindowSize(_dsVideoWindow, ref width, ref height))
                {
                    if (_renderWindowViewModel.GridObjectHidden)
                    {
                        Log.Info("Create", "Skip Create. Window is hidden");
                        return false;
                    }

                    Log.Info("Create", "Can't get valid WindowSize");
                    return false;
                }
                //allow the VMR9 to be rendered
                _vmr9.Enable();
                _vmr9.SetKeepAspectRatio(_keepAspectRatioProperty);

                if (!_vmr9.SetVideoWindow(_dsVideoWindow.GetHandle()))
                {
                    Log.Info("Create", "SetVideoWindow failed");
                    return false;
                }

                //add the VMR9 filter to the given graph
                var hr = graph.AddFilter((IBaseFilter)_vmr9.RendererFilter, "VMR9_Windowsless");
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateVMR9_Windowed, Error adding filter");
                    return false;
                }

                //update and set the window to the initial size, otherwise, we might get a fault video
                var rect = new Rectangle(0, 0, width, height);

                //syncronize the video and the window: video is blittered to a window, which allows us to have sibling windows on top of it.
                if (!UpdateVideoWindow(_dsVideoWindow.GetHandle(), rect))
                {
                    Log.Info("Create", "UpdateVideoWindow Error");
                    return false;
                }

                _nativeVideoWidth = videoWith;
                _nativeVideoHeight = videoHeight;


                return true;
            }
            catch (Exception ex)
            {
                Log.Info("CreateVideoMixingRenderer7", "Exception: " + ex);
            }
            return false;
        }




        public override bool Configure(IFilterGraph2 graph)
        {
            try
            {
                // By now the native size is set, so the displayed size can be derived from it.
                UpdateImageVideoSize();

                var med = graph as IMediaFilter;
                if (med != null)
                {
                    // With no reference clock, the graph presents samples as they arrive instead
                    // of waiting for their timestamps.
                    var hr = med.SetSyncSource(null);
                }

                // The renderer filter is also told to use no clock.
                _vmr9.RendererFilter.SetSyncSource(null); 

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("ConfigureVMR9WindowlessRenderer", "Exception: " + ex);
            }
            return false;
        }

        #endregion

        public override RenderWindowType RenderWindowType
        {
            get { return RenderWindowType.Directshow; }
        }

        public override RendererType RendererType
        {
            get { return RendererType.VMR9_Windowless; }
            // Assignments are ignored, so the type always reports VMR9_Windowless.
            protected set
            {
                // Readonly in VMR9WindowlessRenderer
            }
        }

        // --------------------------------------------------------------------
        #region Zoom
        public override bool CanZoom()
        {
            return true;
        }

        /// <summary>
        /// Supplies the native size stored in Create, so the entry can turn fractional source
        /// coordinates into pixels.
        /// </summary>
        public override bool SetZoom(Rect? srcRect, Rect? dstRect)
        {
            if (_vmr9 == null || Disposing)
            {
                return false;
            }
            return _vmr9.SetZoom(_nativeVideoWidth, _nativeVideoHeight, srcRect, dstRect);
        }

        private bool SetKeepAspectRatio(Boolean enable)
        {
            if (_vmr9 == null || Disposing)
            {
                return false;
            }
            return _vmr9.SetKeepAspectRatio(enable);
        }
        #endregion

        #region Keep AspectRatio

        public override Boolean KeepAspectRatio
        {
            get
            {
                return _keepAspectRatioProperty;
            }
            // The flag is stored even if applying it to the entry fails, and then the displayed
            // size is recomputed.
            set
            {
                SetKeepAspectRatio(value);
                _keepAspectRatioProperty = value;

                UpdateImageVideoSize();
            }
        }

        private void UpdateImageVideoSize()
        {
            try
            {
                if (Disposing)
                {
                    return;
                }
                // Despite its name, this value holds height divided by width. For a 1920x1080
                // video it is 0.5625.
                double aspectRatioWidthHeight = (double)_nativeVideoHeight / (double)_nativeVideoWidth;

                int lastVideoWidth = VideoWidth;
                int lastVideoHeight = VideoHeight;

                if (!KeepAspectRatio)
                {
                    VideoWidth = _dsVideoWindow.GetWidth();
                    VideoHeight = _dsVideoWindow.GetHeight();
                }
                else
                {
                    // Fit to the window's width first. In an 800x600 window: 800*0.5625 = 450 ≤
                    // 600, giving 800x450.
                    int newVideoWidth = _dsVideoWindow.GetWidth();
                    int newVideoHeight = (int)(_dsVideoWindow.GetWidth() * aspectRatioWidthHeight);
                    // If the height overflows, fit to the window's height instead. In an 800x400
                    // window: 450 > 400, so the height is 400 and the width is (int)(400/0.5625) =
                    // 711.
                    if (newVideoHeight > _dsVideoWindow.GetHeight())
                    {
                        newVideoHeight = _dsVideoWindow.GetHeight();
                        newVideoWidth = (int)(_dsVideoWindow.GetHeight() / aspectRatioWidthHeight);
                    }

                    VideoWidth = newVideoWidth;
                    VideoHeight = newVideoHeight;
                }

                // Listeners are notified only when the size actually changed.
                if (lastVideoWidth != VideoWidth || lastVideoHeight != VideoHeight)
                {
                    if (VideoImageSizeChanged != null)
                    {
                        VideoImageSizeChanged(VideoWidth, VideoHeight);
                    }
                }

            }
            catch(Exception ex)
            {
                Log.Info("UpdateImageVideoSize", "Exception: " + ex);
            }
        }
        #endregion

        public override long FramesRendered
        {
            get { return GetRenderedFrames(); }
        }

        #region UpdateVideoWindow
        public override bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (_vmr9 == null || Disposing)
            {
                return false;
            }

            // An empty rectangle is treated as success without moving the video.
            if (rect.IsEmpty)
            {
                return true;
            }
            bool result = _vmr9.UpdateVideoWindow(handleWindow, rect);
            if(!result)
            {
                return result;
            }

            //Update video size in UI
            UpdateImageVideoSize();
            return true;
        }
        #endregion

        // --------------------------------------------------------------------
        #region RepaintVideo
        public override bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (_vmr9 == null || Disposing)
            {
                return false;
            }
            return _vmr9.RepaintVideo(handleWindow, handleDC);
        }
        #endregion

        // --------------------------------------------------------------------
        #region DisplayModeChanged
        public override bool DisplayModeChanged()
        {
            if (_vmr9 == null || Disposing)
            {
                return false;
            }
            return _vmr9.DisplayModeChanged();
        }
        #endregion

        // --------------------------------------------------------------------
        #region GetLostFrames

        public override IBaseFilter RendererFilter
        {
            get
            {
                if(_vmr9 == null)
                {
                    return null;
                }
                return _vmr9.RendererFilter;
            }
        }

        /// <summary>
        /// Reports 0 when no entry is held. Otherwise it returns the entry's count, which may be -1
        /// on a failed HRESULT.
        /// </summary>
        private long GetRenderedFrames()
        {
            if (_vmr9 == null)
            {
                return 0;
            }
            return _vmr9.GetRenderedFrames();
        }
        #endregion


        // --------------------------------------------------------------------
        #region GetCurrentImage
        public override BitmapSource GetCurrentImage()
        {
            // A snapshot is taken only while an entry is held and disposal has not started.
            if(_vmr9 == null || Disposing)
            {
                return null;
            }
            return _vmr9.GetCurrentImage();
        }
        #endregion
    }
}
