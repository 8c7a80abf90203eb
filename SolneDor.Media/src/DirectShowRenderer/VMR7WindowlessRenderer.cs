/*
 * Presents a pooled VMR-7 windowless entry as a Renderer for one video window. Create takes an
 * entry from the shared factory, binds it to a window from the render window view model, adds its
 * filter to the graph, enables it and positions the video. Configure then computes the displayed
 * image size and removes the reference clock. The zoom, aspect, position, repaint and display-mode
 * calls forward to the entry while it exists and the renderer is not disposing. Dispose disables
 * the entry and hands it back to the factory instead of releasing it.
 */
#region Using Directives

using System;
using System.Windows;
using DirectShowLib;
using System.Drawing;
using SolneDor.Base;
#endregion

namespace SolneDor.Media.DirectShowRenderer
{
    /// <summary>Class to encapsulate a VMR-7 windowless instance</summary>
    public class VMR7WindowlessRenderer : Renderer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (VMR7WindowlessRenderer));

        /// <summary>
        /// Taken from the factory in Create and returned in Dispose; while it is null the
        /// forwarding calls return false, 0 or null.
        /// </summary>
        private VMR7WindowlessCacheEntry _vmr7;
        private DSVideoWindow _dsVideoWindow;
        private readonly RenderWindowViewModel _renderWindowViewModel;

        public override RenderWindowType RenderWindowType => RenderWindowType.Directshow;
        
        public override RendererType RendererType
        {
            get { return RendererType.VMR7_Windowless; }
            protected set { }
        }

        /// <summary>
        /// Kept here so Create can apply it to a new entry; the setter stores a value only when an
        /// entry exists and the renderer is not disposing.
        /// </summary>
        private bool _keepAspectRatioProperty = true;
        public override bool KeepAspectRatio
        {
            get { return _keepAspectRatioProperty; }
            set
            {
                if (_vmr7 == null || Disposing)
                {
                    return;
                }

                // The entry's result is not checked; the value is stored and the image size
                // updated regardless.
                _vmr7.SetKeepAspectRatio(value);
                _keepAspectRatioProperty = value;
                UpdateImageVideoSize();
            }
        }

        /// <summary>
        /// 0 without an entry; the entry itself can also return -1 on failure or timeout.
        /// </summary>
        public override long FramesRendered => _vmr7?.GetRenderedFrames() ?? 0;

        public override IBaseFilter RendererFilter => _vmr7?.RendererFilter;

        /// <summary>
        /// Native size stored at the end of Create, -1 until then; while both are -1,
        /// UpdateImageVideoSize computes a ratio of -1/-1 = 1.0.
        /// </summary>
        private int _nativeVideoWidth = -1;
        private int _nativeVideoHeight = -1;
        
        /// <summary>Constructor for class VMR7WindowlessRenderer</summary>
        public VMR7WindowlessRenderer(RenderWindowViewModel renderWindowViewModel)
        {
            _renderWindowViewModel = renderWindowViewModel;
        }

        /// <summary>public Dispose</summary>
        public override void Dispose()
        {
            // Disable stops the entry's gated calls before it is queued, and the next Create that
            // gets it enables it again. A second call only logs.
            try
            {
                if (Disposed)
                {
                    Log.Info("Dispose", "Already disposed");
                    return;
                }
                Disposing = true;

                if (_vmr7 != null)
                {
                    _vmr7.Disable();

                    //Do not dispose it any longer - just put it back to the factory queue:
                    VMR7WindowlessFactory.GetInstance().PutBackItem(_vmr7);
                    _vmr7 = null;
                }
                Disposed = true;
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception: " + e);
            }
        }

        /// <summary>Create the windowless VMR-7</summary>
        /// <param name="graph">The filter graph</param>
        /// <param name="videoWith">The video width</param>
        /// <param name="videoHeight">The video height</param>
        public override bool Create(IFilterGraph2 graph, int videoWith, int videoHeight)
        {
            try
            {
                _vmr7 = VMR7WindowlessFactory.GetInstance().GetItem();
                if (_vmr7 == null)
                {
                    Log.Info("Create", "VMR7Factory can't create VMR7Item.");
                    return false;
                }
                
                _dsVideoWindow = _renderWindowViewModel.CreateDsVideoWindow(this);
                if(_dsVideoWindow == null)
                {
                    Log.Info("Create", "RenderviewModel can't create DSVideoWindow");
                    return false;
                }

                int width=-1;
                int height=-1;
                // A hidden grid object is an expected reason for having no valid size and is
                // logged only at debug level.
                if (!_renderWindowViewModel.TryGetValidWindowSize(_dsVideoWindow, ref width, ref height))
                {
                    if (_renderWindowViewModel.GridObjectHidden)
                    {
                        // This result is expected and valid since the window is hidden
                        Log.Debug("Create", "Skip Create. Window is hidden");
                        return false;
                    }
                    
                    Log.Info("Create", "Can't get valid WindowSize");
                    return false;
                }
                
                if (!_vmr7.SetVideoWindow(_dsVideoWindow.GetHandle()))
                {
                    Log.Info("Create", "SetVideoWindow failed");
                    return false;
                }

                // Add our renderer to the FilterGraph
                int hr = graph.AddFilter(_vmr7.RendererFilter, "VMR7_Windowsless");
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateVMR7_Windowless, Error adding filter");
                    return false;
                }

                // Give the filter a kick start on some properties
                _vmr7.Enable();
                _vmr7.SetKeepAspectRatio(_keepAspectRatioProperty);

                // The video first fills the whole window. This runs before the native size is
                // stored, so the size update it triggers uses the ratio of 1.0; Configure
                // recomputes it with the real size.
                Rectangle rectangle = new Rectangle(0, 0, width, height);
                if (!UpdateVideoWindow(_dsVideoWindow.GetHandle(), rectangle))
                {
                    Log.Info("Create", "UpdateVideoWindow Error");
                    return false;
                }

                _nativeVideoWidth = videoWith;
                _nativeVideoHeight = videoHeight;

                return true;
            }
            catch (Exception e)
            {
                Log.Info("CreateVideoMixingRenderer7", "Exception: " + e);
            }

            return false;
        }

        /// <summary>Configure the VMR-7</summary>
        /// <param name="graph">The filter graph</param>
        public override bool Configure(IFilterGraph2 graph)
        {
            try
            {
                UpdateImageVideoSize();

                (graph as IMediaFilter)?.SetSyncSource(null);
                _vmr7.RendererFilter.SetSyncSource(null);

                return true;
            }
            catch (Exception e)
            {
                Log.Info("ConfigureVMR7WindowlessRenderer", "Exception: " + e);
            }

            return false;
        }

        public override bool CanZoom()
        {
            return true;
        }

        /// <summary>
        /// Passes the native size stored in Create so the entry can scale the fractional source
        /// rectangle.
        /// </summary>
        public override bool SetZoom(Rect? srcRect, Rect? dstRect)
        {
            if (_vmr7 == null || Disposing)
            {
                return false;
            }

            return _vmr7.SetZoom(_nativeVideoWidth, _nativeVideoHeight, srcRect, dstRect);
        }

        /// <summary>
        /// Computes only the size reported through VideoWidth, VideoHeight and
        /// VideoImageSizeChanged; the window itself is not resized here. With aspect kept,
        /// 1920x1080 video (ratio 0.5625) in an 800x600 window gives 800x450; in an 800x400 window
        /// 450 exceeds 400, so height becomes 400 and width 400/0.5625 = 711. The event fires only
        /// when either value changed.
        /// </summary>
        private void UpdateImageVideoSize()
        {
            try
            {
                if (Disposing)
                {
                    return;
                }

                // Calculate the aspect ratio of the native video file
                // ratio = height / width
                double ratio = (double)_nativeVideoHeight / (double)_nativeVideoWidth;

                int previousVideoHeight = VideoHeight;
                int previousVideoWidth = VideoWidth;

                // This update of VideoWidth and VideoHeight is used for faste Screenshots only
                // The real rendering window has to be resized from the outside, because all DsVideoWindow objects
                // with their ownhandles on one vmr7 widnowless renderer has to be resized at the same time!
                // Otherwise it will not work!
                if (!KeepAspectRatio)
                {
                    VideoWidth = _dsVideoWindow.GetWidth();
                    VideoHeight = _dsVideoWindow.GetHeight();
                }
                else        //centered window
                {
                    int actualWidth = _dsVideoWindow.GetWidth();
                    int actualHeight = (int)(_dsVideoWindow.GetWidth() * ratio);        //use the complete width first

                    // We need to recalcualte aspect ratio preservation height, if the height
                    // will be bigger than original size.
                    if (actualHeight > _dsVideoWindow.GetHeight())
                    {
                        actualHeight = _dsVideoWindow.GetHeight();
                        actualWidth = (int)(_dsVideoWindow.GetHeight() / ratio);
                    }

                    VideoWidth = actualWidth;
                    VideoHeight = actualHeight;
                }

                if ((previousVideoHeight != VideoHeight || previousVideoWidth != VideoWidth) && VideoImageSizeChanged != null)
                {
                    VideoImageSizeChanged(VideoWidth, VideoHeight);
                }
            }
            catch (Exception e)
            {
                Log.Info("UpdateImageVideoSize", "Exception: " + e);
            }
        }

        /// <summary>
        /// Rectangle.IsEmpty is true only when position and size are all zero; such a rect counts
        /// as success without touching the entry. The image size is recomputed only when the entry
        /// accepted the new position.
        /// </summary>
        public override bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (_vmr7 == null || Disposing)
            {
                return false;
            }

            if (rect.IsEmpty)
            {
                return true;
            }

            bool result = _vmr7.UpdateVideoWindow(handleWindow, rect);
            // Windowlessrenderer is not refateing their
            //internal window, we have to provide the source size
            if (result)
            {
                UpdateImageVideoSize();
            }
            return result;
        }

        /// <summary>
        /// Returns false when the entry is disabled or its worker thread does not answer within 500
        /// ms.
        /// </summary>
        public override bool RepaintVideo(IntPtr handleWindow, IntPtr handleDc)
        {
            if (_vmr7 == null || Disposing)
            {
                return false;
            }

            return _vmr7.RepaintVideo(handleWindow, handleDc);
        }

        /// <summary>
        /// Returns false when the entry is disabled or its worker thread does not answer within
        /// 1000 ms.
        /// </summary>
        public override bool DisplayModeChanged()
        {
            if (_vmr7 == null || Disposing)
            {
                return false;
            }

            return _vmr7.DisplayModeChanged();
        }
    }
}
