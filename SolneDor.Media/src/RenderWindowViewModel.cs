/*
 * Runs a video view model that switches a WPF view between two video outputs: a DirectShow window
 * hosted in a WindowsFormsHost, or a MediaElement2D element. It also keeps a normalized zoom
 * rectangle for whichever renderer is current. Callers first pass the host to Init, then hand over
 * a Renderer through SetConcreteRenderer, which wires its size callback and picks the visible
 * surface; Show, Hide and SendFrameToRenderer then act on that renderer. Visibility lives in
 * dependency properties for binding, and their wrappers marshal to the dispatcher thread, while
 * _initLock serializes renderer swaps, visibility changes and frame hand-off. Every zoom request
 * ends in ZoomToRectAbsolute, which clamps, stores and pushes the rectangle; SetConcreteRenderer
 * and CheckZoom reapply it after a renderer change.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneDor.BusinessLogic;
using SolneDor.Media.DirectX;
using SolneDor.Base;


namespace SolneDor.Media
{
    /// <summary>
    /// Deriving from DependencyObject ties each instance to the thread that created it; CheckAccess
    /// and Dispatcher below use this to route every dependency property access onto that thread.
    /// </summary>
    public class RenderWindowViewModel : DependencyObject, IDisposable
    {
        /// <summary>
        /// Registered as MediaElementUI, the name bindings use, while the wrapper below is
        /// MediaElementUi; it stays null until CreateFallbackRenderer assigns an element.
        /// </summary>
        public static readonly DependencyProperty MediaElementProperty = DependencyProperty.Register("MediaElementUI", typeof(UIElement), typeof(RenderWindowViewModel),
                                                                                                     new UIPropertyMetadata(null));

        public static readonly DependencyProperty RenderViewVisibilityProperty =
            DependencyProperty.Register("RenderViewVisibility", typeof(Visibility), typeof(RenderWindowViewModel), new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Show and SetConcreteRenderer set this and MediaElementWindowVisible to opposite values,
        /// so only one surface shows at a time.
        /// </summary>
        public static readonly DependencyProperty DirectShowWindowVisibleProperty = DependencyProperty.Register("DirectShowWindowVisible", typeof(Visibility),
                                                                                                                 typeof(RenderWindowViewModel), new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty MediaElementWindowVisibleProperty =
            DependencyProperty.Register("MediaElementWindowVisible", typeof(Visibility), typeof(RenderWindowViewModel), new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Smallest allowed side of the zoom rectangle in normalized image coordinates, which caps
        /// the zoom at about 1 / 0.09001 ≈ 11.1 times.
        /// </summary>
        private const double ZOOM_MIN_VALUE = 0.09001;
        /// <summary>
        /// Sides at or below this count as degenerate: RestrictZoomAndEnsureCenter leaves them
        /// alone and CheckBounds then discards the rectangle.
        /// </summary>
        private const double EPSILON = 1e-5;

        public RenderWindowViewModel()
        {
            Disposing = false;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Poll interval in milliseconds for TryGetValidWindowSize; with its 30 second limit this
        /// allows about 750 polls.
        /// </summary>
        private const int INITIAL_RENDERER_WAIT_INTERVAL = 40;

        public bool GridObjectHidden { get; set; }

        public MediaElement2D MediaElement2D { get; set; }

        private WindowsFormsHost FormsContainer { get; set; }

        /// <summary>
        /// Guards the _concreteRenderer swap, the visibility changes in Show and Hide,
        /// KeepAspectRatio and zoom pushes, so none of them reach a renderer that is halfway
        /// through being replaced.
        /// </summary>
        private readonly object _initLock = new object();

        #region DependencyProperties

        /// <summary>
        /// Plain field copy of the view visibility that any thread can read without a dispatcher
        /// round trip; SendFrameToRenderer and TryGetValidWindowSize read it from worker threads.
        /// </summary>
        private Visibility _renderViewVisibilityLocalProperty = Visibility.Collapsed;

        private Visibility RenderViewVisibilityLocal
        {
            get => _renderViewVisibilityLocalProperty;
            // Updates the field at once, but the dependency property may change later, because its
            // wrapper posts asynchronously when called off the dispatcher thread.
            set
            {
                _renderViewVisibilityLocalProperty = value;
                RenderViewVisibility = value;
            }
        }

        private Visibility RenderViewVisibility
        {
            get
            {
                // Off the dispatcher thread the getter blocks with Invoke until the dispatcher
                // thread has read the value.
                if (!CheckAccess()) return Dispatcher.Invoke(() => RenderViewVisibility);
                return (Visibility)GetValue(RenderViewVisibilityProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    // The setter posts with BeginInvoke and returns at once, so a read right after
                    // an off-thread write may still see the old value.
                    Dispatcher.BeginInvoke((Action) (() => { RenderViewVisibility = value; }));
                    return;
                }

                SetValue(RenderViewVisibilityProperty, value);
            }
        }

        private UIElement MediaElementUi
        {
            get
            {
                if (!CheckAccess()) return Dispatcher.Invoke(() => MediaElementUi);
                return (UIElement) GetValue(MediaElementProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action) (() => { MediaElementUi = value; }));
                    return;
                }

                SetValue(MediaElementProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Set true partway through Dispose, before teardown, while _disposed is set only at the
        /// end; the renderer, window and frame methods check this flag, whereas Show and Hide check
        /// _disposed.
        /// </summary>
        public bool Disposing { get; private set; }


        /// <summary>
        /// Write-only switch forwarded to MediaElement2D; exceptions from the element are logged
        /// rather than thrown, so Show, Hide and Dispose carry on.
        /// </summary>
        private bool RenderingEnabled
        {
            set
            {
                try
                {
                    if (MediaElement2D != null)
                    {
                        MediaElement2D.RenderingEnabled = value;
                    }
                }
                catch (Exception e)
                {
                    Log.Info("RenderingEnabled", "Exception: " + e);
                }
            }
        }

        public long FramesRendered
        {
            get
            {
                // Reads the field once into a local so the null check and the read use the same
                // renderer even if SetConcreteRenderer swaps it meanwhile; gives 0 with no
                // renderer.
                var concreteRendererCopy = _concreteRenderer;
                return concreteRendererCopy?.FramesRendered ?? 0;
            }
        }

        #region Show and Hide

        private Visibility DirectShowWindowVisible
        {
            get
            {
                if (!CheckAccess()) return Dispatcher.Invoke(() => DirectShowWindowVisible);
                return (Visibility) GetValue(DirectShowWindowVisibleProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action) (() => { DirectShowWindowVisible = value; }));
                    return;
                }

                SetValue(DirectShowWindowVisibleProperty, value);
            }
        }

        public void Hide()
        {
            try
            {
                // Returns after Dispose or when already collapsed; the second test uses the field
                // copy, so a worker thread can skip the dispatcher call.
                if (_disposed) return;

                if (RenderViewVisibilityLocal == Visibility.Collapsed) return;
                if (!CheckAccess())
                {
                    // Invoke blocks the caller until Hide has run on the dispatcher thread.
                    Dispatcher.Invoke(() => Hide());
                    return;
                }

                lock(_initLock) {
                    // Rendering stops before the view collapses, and from then on
                    // SendFrameToRenderer returns false because the field copy reads Collapsed;
                    // DirectShowWindowVisible is left as it was.
                    RenderingEnabled = false;
                    RenderViewVisibilityLocal = Visibility.Collapsed;

                    MediaElementWindowVisible = Visibility.Collapsed;

                    if (MediaElementUi != null)
                    {
                        MediaElementUi.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("Hide", "Exception: " + e);
            }
        }

        public void Show()
        {
            try
            {
                // Preconditions: not disposed, not already visible, and a renderer set through
                // SetConcreteRenderer; otherwise it logs or returns quietly.
                if (_disposed) return;

                if (RenderViewVisibilityLocal == Visibility.Visible) return;

                if (_concreteRenderer == null)
                {
                    Log.Info("Show", "Can't Show VideoWindow without complete initialization of GraphAgent");
                    return;
                }

                if (!CheckAccess())
                {
                    // Reruns the whole method on the dispatcher thread, which repeats the checks
                    // there.
                    Dispatcher.Invoke(() => Show());
                    return;
                }

                // Race condition on dispose
                if (_disposed) return;

                    lock(_initLock) {
                        // Race condition on dispose
                        if (_concreteRenderer == null)
                        {
                            Log.Info("Show", "Can't Show VideoWindow without complete initialization of GraphAgent");
                            return;
                        }

                        // Enables rendering and marks the view visible, then shows one surface by
                        // renderer type; an unknown type leaves the view visible with both surface
                        // flags unchanged.
                        RenderingEnabled = true;
                        RenderViewVisibilityLocal = Visibility.Visible;

                        if (_concreteRenderer != null)
                        {
                            switch (_concreteRenderer.RenderWindowType)
                            {
                                case RenderWindowType.Directshow:
                                    DirectShowWindowVisible = Visibility.Visible;
                                    MediaElementWindowVisible = Visibility.Collapsed;

                                    if (MediaElementUi != null)
                                    {
                                        MediaElementUi.Visibility = Visibility.Collapsed;
                                    }
                                    break;

                                case RenderWindowType.MediaElement2D:
                                    DirectShowWindowVisible = Visibility.Collapsed;
                                    MediaElementWindowVisible = Visibility.Visible;

                                    if (MediaElementUi != null)
                                    {
                                        MediaElementUi.Visibility = Visibility.Visible;
                                    }
                                    break;

                                default:
                                    Log.Info("Show", "Unknown Type");
                                    break;
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                Log.Info("Show", "Exception : " + e);
            }
        }
        #endregion

        private Visibility MediaElementWindowVisible
        {
            get
            {
                if (!CheckAccess()) return Dispatcher.Invoke(() => MediaElementWindowVisible);
                return (Visibility) GetValue(MediaElementWindowVisibleProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action) (() => { MediaElementWindowVisible = value; }));
                    return;
                }

                SetValue(MediaElementWindowVisibleProperty, value);
            }
        }

        /// <summary>
        /// True maps to Stretch.Uniform and false to Stretch.Fill, for both outputs.
        /// </summary>
        private bool _keepAspectRatioProperty = true;

        public bool KeepAspectRatio
        {
            get => _keepAspectRatioProperty;
            set
            {
                // Pushed to both outputs under the lock so a concurrent swap cannot miss it;
                // SetConcreteRenderer reads the stored field to set up a new renderer.
                lock (_initLock)
                {
                    if (_concreteRenderer != null)
                        _concreteRenderer.KeepAspectRatio = value;

                    if (MediaElement2D != null)
                    {
                        MediaElement2D.Stretch = value ? Stretch.Uniform : Stretch.Fill;
                    }
                }
                _keepAspectRatioProperty = value;
            }
        }

        /// <summary>
        /// Must run before CreateDsVideoWindow, which places the DirectShow window in this host;
        /// also resets all three visibilities to Collapsed.
        /// </summary>
        public void Init(WindowsFormsHost formsContainer)
        {
            FormsContainer = formsContainer;
            RenderViewVisibility = Visibility.Collapsed;
            MediaElementWindowVisible = Visibility.Collapsed;
            DirectShowWindowVisible = Visibility.Collapsed;
        }

        private bool _disposed = false;

        public void Dispose()
        {
            // Repeat calls return at once. Order: stop rendering and hide, raise Disposing so
            // other entry points bail out, detach size callbacks, dispose MediaElement2D and the
            // host, and only then mark _disposed.
            if (_disposed) return;

            RenderingEnabled = false;
            RenderViewVisibility = Visibility.Collapsed;
            MediaElementWindowVisible = Visibility.Collapsed;
            DirectShowWindowVisible = Visibility.Collapsed;
            Disposing = true;

            if (MediaElement2D != null)
            {
                MediaElement2D.VideoImageSizeChanged = null;
                MediaElement2D.RenderingEnabled = false;
                MediaElement2D.Dispose();
                MediaElement2D = null;
            }

            // The renderer is detached and its callback cleared, but it is not disposed here.
            if (_concreteRenderer != null)
            {
                _concreteRenderer.VideoImageSizeChanged = null;
                _concreteRenderer = null;
            }

            if (FormsContainer != null)
            {
                FormsContainer.Dispose();
                FormsContainer = null;
            }
            _disposed = true;
        }

        public BitmapSource GetCurrentImage()
        {
            if (_concreteRenderer != null)
            {
                return _concreteRenderer.GetCurrentImage();
            }

            return null;
        }

        /// <summary>
        /// Under the lock it bails out while disposing, and clears the old renderer's size callback
        /// so a replaced renderer can no longer raise size changes here. Passing null clears the
        /// renderer and returns without a size event.
        /// </summary>
        public void SetConcreteRenderer(Renderer concreteRenderer)
        {
            try
            {
                lock (_initLock)
                {
                    if (Disposing) return;

                    if (_concreteRenderer != null)
                        _concreteRenderer.VideoImageSizeChanged = null;

                    _concreteRenderer = concreteRenderer;
                }

                if (MediaElement2D != null)
                {
                    // Cleared for every new renderer; it is wired again only in the MediaElement2D
                    // case.
                    MediaElement2D.VideoImageSizeChanged = null;
                }

                if (_concreteRenderer == null) return;

                // Initial size reported at the end; it stays 0 by 0 in the MediaElement2D case
                // when no element exists yet.
                var renderWindowWidth = 0;
                var renderWindowHeight = 0;
                switch (_concreteRenderer.RenderWindowType)
                {
                    case RenderWindowType.Directshow:
                        _concreteRenderer.KeepAspectRatio = KeepAspectRatio;
                        // Hands over the delegate object stored in VideoImageSizeChanged at this
                        // moment; delegates are immutable, so handlers added to the field later do
                        // not reach the renderer until the next SetConcreteRenderer call.
                        _concreteRenderer.VideoImageSizeChanged = VideoImageSizeChanged;

                        renderWindowWidth = _concreteRenderer.VideoWidth;
                        renderWindowHeight = _concreteRenderer.VideoHeight;

                        MediaElementWindowVisible = Visibility.Collapsed;
                        DirectShowWindowVisible = Visibility.Visible;
                        break;

                    case RenderWindowType.MediaElement2D:
                        var mediaElement2D = MediaElement2D;
                        if (mediaElement2D != null)
                        {
                            mediaElement2D.VideoImageSizeChanged = VideoImageSizeChanged;

                            renderWindowWidth = (int) mediaElement2D.VideoImageWidthCopy;
                            renderWindowHeight = (int) mediaElement2D.VideoImageHeightCopy;

                            mediaElement2D.SetStretch(KeepAspectRatio ? Stretch.Uniform : Stretch.Fill);
                        }
                        MediaElementWindowVisible = Visibility.Visible;
                        DirectShowWindowVisible = Visibility.Collapsed;
                        break;

                    // An unknown type is logged and skips zoom and size notification, though the
                    // renderer stays stored.
                    default:
                        Log.Info("SetConcreteRenderer", "Unknown Renderer");
                        return;
                }

                // Dispose may have run between the locked swap and here; if so, the callbacks just
                // wired are cleared again.
                if (Disposing)
                {
                    if (_concreteRenderer != null)
                    {
                        _concreteRenderer.VideoImageSizeChanged = null;
                    }

                    if (MediaElement2D != null)
                    {
                        MediaElement2D.VideoImageSizeChanged = null;
                    }
                }

                // Reapplies the stored zoom so it survives a renderer change; the rectangles are
                // null when no zoom was ever set.
                if (_concreteRenderer != null && _concreteRenderer.CanZoom())
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }

                FireVideoImageSizeChanged(renderWindowWidth, renderWindowHeight);
            }
            catch (Exception e)
            {
                Log.Info("SetConcreteRenderer", "Exception: " + e);
            }
        }

        /// <summary>
        /// From other threads this posts and returns without waiting; handler exceptions are logged
        /// and do not reach the caller.
        /// </summary>
        public void FireVideoImageSizeChanged(int width, int height)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke((Action) (() => { FireVideoImageSizeChanged(width, height); }));
                return;
            }

            try
            {
                VideoImageSizeChanged?.Invoke(width, height);
            }
            catch (Exception e)
            {
                Log.Info("", "Exception: " + e);
            }
        }

        /// <summary>
        /// Size callback taking width then height; SetConcreteRenderer passes this delegate object
        /// to the active renderer or element.
        /// </summary>
        public Action<int, int> VideoImageSizeChanged;

        /// <summary>
        /// Off-thread calls are posted, so the element may not exist yet when this call returns.
        /// </summary>
        public void CreateFallbackRenderer()
        {
            if (Disposing) return;

            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke((Action) (() => { CreateFallbackRenderer(); }));
                return;
            }

            if (MediaElement2D == null)
            {
                    MediaElement2D = new MediaElement2D();
            }

            // Sets the dependency property only when it holds a different element, so repeat calls
            // leave an unchanged value alone.
            if (!Equals(MediaElementUi, MediaElement2D))
            {
                MediaElementUi = MediaElement2D;
            }
        }

        /// <summary>
        /// Polls every 40 ms until both sides are at least 1, 30 seconds pass, disposal starts or
        /// the view is hidden; it sleeps at least once even if the first read is valid. The ref
        /// arguments keep the last values read, also when it returns false, and window exceptions
        /// give false.
        /// </summary>
        public bool TryGetValidWindowSize(DSVideoWindow directShowVideoWindow, ref int windowWidth, ref int windowHeight)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                do
                {
                    windowWidth = directShowVideoWindow.GetWidth();
                    windowHeight = directShowVideoWindow.GetHeight();

                    Thread.Sleep(INITIAL_RENDERER_WAIT_INTERVAL);

                    /* Wait up to 30 seconds for DS window size becomes valid when video isn't ready to start
                       and no frame were transfered */
                } while ((windowWidth < 1 || windowHeight < 1) && stopwatch.ElapsedMilliseconds < 30000 && !Disposing &&
                         RenderViewVisibilityLocal == Visibility.Visible);

                stopwatch.Stop();

                // True only for a positive size; the checks below just log which condition ended
                // the wait.
                if (windowWidth > 0 && windowHeight > 0) return true;

                if (Disposing)
                {
                    Log.Info("TryGetValidWindowSize", "Cancel because of Disposing");
                }

                if (RenderViewVisibilityLocal != Visibility.Visible)
                {
                    Log.Debug("TryGetValidWindowSize", "RenderView invisible");
                }

                if (stopwatch.ElapsedMilliseconds > 30000)
                {
                    Log.Debug("TryGetValidWindowSize", "Timer elapsed");
                }
            }
            catch (Exception e)
            {
                Log.Info("TryGetValidWindowSize", "Exception: " + e);
            }

            stopwatch.Stop();
            return false;
        }

        /// <summary>
        /// Off-thread callers block until the dispatcher thread is done. Returns null while
        /// disposing, or when FormsContainer was never set by Init, since the assignment then
        /// throws and the exception is logged.
        /// </summary>
        public DSVideoWindowImpl CreateDsVideoWindow(Renderer renderer)
        {
            if (Disposing) return null;

            if (!CheckAccess()) return Dispatcher.Invoke(() => CreateDsVideoWindow(renderer));

            try
            {
                // Checked again because Disposing may have changed while the call waited for the
                // dispatcher.
                if (Disposing) return null;

                DSVideoWindowImpl directShowVideoWindow = new DSVideoWindowImpl(renderer);
                // Marks the DirectShow surface and the view visible, and calls Create only after
                // the window is placed in the host.
                DirectShowWindowVisible = Visibility.Visible;
                RenderViewVisibilityLocal = Visibility.Visible;
                FormsContainer.Child = directShowVideoWindow;

                directShowVideoWindow.Create();

                return directShowVideoWindow;
            }
            catch (Exception e)
            {
                Log.Info("CreateDSVideoWindow", "Exception: " + e);
            }
            return null;
        }

        /// <summary>
        /// Sends a frame to the concrete renderer to draw the frame. This method is for internal use by the graph agents.
        /// </summary>
        /// <param name="frame">The frame to draw.</param>
        /// <returns>true if the frame was successfully drawn, otherwise false.</returns>
        public bool SendFrameToRenderer(MediaFrame frame)
        {
            // Checks and takes a snapshot under the lock, then draws outside it, so a slow frame
            // does not hold the lock against Show, Hide or SetConcreteRenderer.
            Renderer rendererLocal;
            lock (_initLock)
            {
                if (_concreteRenderer == null) return false;
                if (Disposing) return false;

                // Don't draw frames on the invisible view
                if (RenderViewVisibilityLocal == Visibility.Collapsed) return false;

                rendererLocal = _concreteRenderer;
            }

            return rendererLocal?.SendFrameToRenderer(frame) ?? false;
        }

        public bool ConcreteRendererNotNull()
        {
            if (_concreteRenderer == null)
            {
                return false;
            }
            return true;
        }
        
        #region zooming
        /// <summary>
        /// Swapped under _initLock in SetConcreteRenderer and cleared in Dispose.
        /// </summary>
        private Renderer _concreteRenderer;
        #region Zoom Funktionen

        /// <summary>
        /// Current zoom in normalized image coordinates, where (0, 0, 1, 1) is the full image; null
        /// means no zoom was set.
        /// </summary>
        private Rect? _srcZoomRect = null;
        private Rect? _dstZoomRect = null;

        public bool CanZoom()
        {
            lock (_initLock)
            {
                if (_concreteRenderer != null)
                {
                    return _concreteRenderer.CanZoom();
                }
            }
            return false;
        }

        //zoomCenter is relative to the cameraimage srcZoomRect || (0,0,1,1)
        //zoomfaktor is absolute (zoomfaktor = 1 means 100%)
        public void ZoomToPoint(Point zoomCenter, double zoomfaktor)
        {
            // Shrinks the current rectangle by zoomfaktor about zoomCenter, keeping that point
            // fixed. Example from the full image, center (0.5, 0.5), factor 2: width 0.5, offset
            // 0.5 - 0.5 / 2 = 0.25, giving (0.25, 0.25, 0.5, 0.5). The factor must be positive,
            // since a negative width makes the Rect constructor throw.
            Rect rect = new Rect(0, 0, 1, 1);
            if (_srcZoomRect != null)
            {
                //orientate on last transformation if it was different
                rect = _srcZoomRect ?? rect;
            }

            double newWidth = rect.Width / zoomfaktor;
            double newHeight = rect.Height / zoomfaktor;

            double zoomOffsetX = zoomCenter.X * rect.Width;
            double zoomOffsetY = zoomCenter.Y * rect.Height;

            double newOffsetX = zoomOffsetX - (zoomOffsetX / zoomfaktor);
            double newOffsetY = zoomOffsetY - (zoomOffsetY / zoomfaktor);

            double newLeft = newOffsetX + rect.X;
            double newTop = newOffsetY + rect.Y;

            rect = new Rect(newLeft, newTop, newWidth, newHeight);

            ZoomToRectAbsolute(rect);
        }

        //rect is relative to image's rect
        public void ZoomToRect(Rect targetRect)
        {
            // Maps targetRect from the shown area to full-image coordinates. Example: current
            // (0.25, 0.25, 0.5, 0.5) and target (0.5, 0, 0.5, 0.5) give width 0.25, left 0.5 * 0.5
            // + 0.25 = 0.5 and top 0.25, so (0.5, 0.25, 0.25, 0.25).
            Rect rect = new Rect(0, 0, 1, 1);
            if (_srcZoomRect != null)
            {
                //orientate on last transformation if it was different
                rect = _srcZoomRect ?? rect;
            }

            double newWidth = targetRect.Width*rect.Width;
            double newHeight = targetRect.Height*rect.Height;

            double newLeft = targetRect.X*rect.Width + rect.X;
            double newTop = targetRect.Y*rect.Height + rect.Y;

            targetRect = new Rect(newLeft, newTop, newWidth, newHeight);

            ZoomToRectAbsolute(targetRect);
        }

        //rect is relative to videoimage's rect
        public void ZoomToRectAbsolute(Rect targetRect)
        {
            // Grows an undersized rectangle about its center first, then clamps it into the unit
            // square, since growing can push it past an edge that CheckBounds then shifts back.
            RestrictZoomAndEnsureCenter(ref targetRect);
            CheckBounds(ref targetRect);

            //fast out
            if (_srcZoomRect != null && targetRect == _srcZoomRect)
            {
                return;
            }

            // Stored before pushing, so SetConcreteRenderer or CheckZoom can apply it later even
            // when no renderer can zoom now.
            _srcZoomRect = targetRect;
            _dstZoomRect = null;

            lock (_initLock)
            {
                if (_concreteRenderer != null && _concreteRenderer.CanZoom())
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }
            }
        }

        //check if zoom was lost (rendererchange)...
        public void CheckZoom()
        {
            // Reapplies the stored zoom only when one was set, such as after the renderer was
            // replaced.
            lock (_initLock)
            {
                if (_concreteRenderer != null && _concreteRenderer.CanZoom() && _srcZoomRect != null)
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }
            }
        }

        //x, y are relative values
        public void MoveZoomWindow(double translatex, double translatey)
        {
            // Pans by a fraction of the current window's size. Example: (0.25, 0.25, 0.5, 0.5)
            // moved by (0.1, 0) gives x = 0.25 + 0.1 * 0.5 = 0.3; CheckBounds stops the window at
            // the image edges.
            Rect rect = new Rect(0, 0, 1, 1);
            if (_srcZoomRect != null)
            {
                //orientate on last transformation if it was different
                rect = _srcZoomRect ?? rect;
            }

            double x = rect.X + translatex*rect.Width;
            double y = rect.Y + translatey*rect.Height;

            rect = new Rect(x, y, rect.Width, rect.Height);
            ZoomToRectAbsolute(rect);
        }

        public void SetAbsoluteZoom(ZoomInfo zoominfo)
        {
            // Turns a ZoomInfo into a square rectangle, negating the inverse top-left and using 1
            // / ZoomFactor as side. Example: (-0.25, -0.25) with factor 2 gives (0.25, 0.25, 0.5,
            // 0.5).
            double x = -zoominfo.InverseTopLeft.X;
            double y = -zoominfo.InverseTopLeft.Y;
            double width = 1.0 / zoominfo.ZoomFactor;
            double height = 1.0 / zoominfo.ZoomFactor;
            var zoomrect = new Rect(x, y, width, height);
            
            ZoomToRectAbsolute(zoomrect);
        }

        /// <summary>
        /// Enlarges so the smaller side becomes ZOOM_MIN_VALUE, keeping aspect ratio and center.
        /// Example: width 0.05, height 0.1, center (0.5, 0.5) becomes width 0.09001, height
        /// 0.18002, X 0.454995.
        /// </summary>
        private void RestrictZoomAndEnsureCenter(ref Rect rect)
        {
            if (rect.Width < ZOOM_MIN_VALUE || rect.Height < ZOOM_MIN_VALUE)
            {
                if(rect.Width > EPSILON && rect.Height > EPSILON)
                {
                    Point rectcenter = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

                    if (rect.Width < rect.Height)
                    {
                        rect.Height = rect.Height * (ZOOM_MIN_VALUE / rect.Width);
                        rect.Width = ZOOM_MIN_VALUE;
                    }
                    else
                    {
                        rect.Width = rect.Width * (ZOOM_MIN_VALUE / rect.Height);
                        rect.Height = ZOOM_MIN_VALUE;
                    }

                    rect.X = rectcenter.X - rect.Width / 2;
                    rect.Y = rectcenter.Y - rect.Height / 2;
                }
            }
        }
        /// <summary>
        /// Clamps into the unit square, shifting a rectangle past the right or bottom edge back, so
        /// (0.8, 0, 0.5, 0.5) becomes (0.5, 0, 0.5, 0.5). One still under ZOOM_MIN_VALUE is
        /// replaced by the stored zoom, or the full image when none is stored.
        /// </summary>
        private void CheckBounds(ref Rect rect)
        {
            if (rect.X < 0.0)
                rect.X = 0.0;
            if (rect.Y < 0.0)
                rect.Y = 0.0;

            if (rect.Width > 1.0)
                rect.Width = 1.0;
            if (rect.Height > 1.0)
                rect.Height = 1.0;

            if (rect.Right > 1.0)
                rect.X = 1.0 - rect.Width;
            if (rect.Bottom > 1.0)
                rect.Y = 1.0 - rect.Height;

            if (rect.Width < ZOOM_MIN_VALUE || rect.Height < ZOOM_MIN_VALUE)
            {
                if (_srcZoomRect != null)
                {
                    rect.Width = _srcZoomRect.Value.Width;
                    rect.Height = _srcZoomRect.Value.Height;
                    rect.X = _srcZoomRect.Value.X;
                    rect.Y = _srcZoomRect.Value.Y;
                }
                else
                {
                    rect.Width = 1.0;
                    rect.Height = 1.0;
                    rect.X = 0.0;
                    rect.Y = 0.0;
                }
            }
        }

        /// <summary>
        /// Inverse of SetAbsoluteZoom that uses the width only: (0.25, 0.25, 0.5, 0.5) gives
        /// (-0.25, -0.25) and factor 2. Without a stored zoom it returns a default-constructed
        /// ZoomInfo.
        /// </summary>
        public ZoomInfo GetAbsoluteZoom()
        {
            ZoomInfo zoominfo = new ZoomInfo();
            if (_srcZoomRect != null)
            {
                double zoomwidth = _srcZoomRect.Value.Right - _srcZoomRect.Value.Left;
                zoominfo = new ZoomInfo(new Point(-_srcZoomRect.Value.Left, -_srcZoomRect.Value.Top), 1.0 / zoomwidth);
            }

            return zoominfo;
        }

        /// <summary>
        /// Returns the stored zoom, or the full image (0, 0, 1, 1) when none is set.
        /// </summary>
        public Rect GetAbsoluteZoomRect()
        {
            Rect zoomrect = new Rect(0.0, 0.0, 1.0, 1.0);
            if (_srcZoomRect != null)
            {
                zoomrect = new Rect(_srcZoomRect.Value.X, _srcZoomRect.Value.Y, _srcZoomRect.Value.Width, _srcZoomRect.Value.Height);
            }

            return zoomrect;
        }


        #endregion

        /// <summary>
        /// False with no renderer; otherwise the renderer's own answer.
        /// </summary>
        public bool SupportsNativeCropping
        {
            get
            {
                if (_concreteRenderer == null)
                {
                    return false;
                }

                return _concreteRenderer.SupportsNativeCropping;
            }
        }

        #endregion
    }
}
