/*
 * Hosts video output for a WPF view and switches it between two display paths: a DirectShow window
 * inside a WindowsFormsHost, and a MediaElement2D element. SetConcreteRenderer attaches a
 * Renderer, passes on the size-change callback and aspect setting, picks which window is visible
 * and reapplies the stored zoom. Show and Hide then toggle visibility and rendering, while
 * SendFrameToRenderer forwards frames only while a renderer is attached, the object is not
 * disposing and the view is visible. _initLock guards the renderer reference against swaps and
 * Dispose. Zoom is kept as a source rectangle in normalized 0..1 image coordinates, clamped before
 * being stored. Init must run before CreateDsVideoWindow, because that method places the window
 * into the stored host.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.Media.DirectX;

namespace SolneDor.Media.DirectShowRenderer
{
    /// <summary>
    /// Deriving from DependencyObject gives the registered properties for binding and provides
    /// CheckAccess and Dispatcher, which tie every property wrapper to the thread that created the
    /// instance.
    /// </summary>
    public class RenderWindowViewModel : DependencyObject, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetCumulatedLogger(typeof(RenderWindowViewModel));
        /// <summary>
        /// Smallest allowed width or height of the normalized source rectangle, so magnification
        /// tops out near 1 / 0.09001 ≈ 11.1; RestrictZoomAndEnsureCenter and CheckBounds both
        /// enforce it.
        /// </summary>
        private const double ZOOM_MIN_VALUE = 0.09001;
        /// <summary>
        /// Sides at or below this size are treated as degenerate: RestrictZoomAndEnsureCenter
        /// leaves them alone, and CheckBounds then replaces the whole rect.
        /// </summary>
        private const double EPSILON = 0.00001;
        /// <summary>
        /// Serializes access to _concreteRenderer across Show, Hide, SetConcreteRenderer,
        /// KeepAspectRatio, frame sending and zoom pushes.
        /// </summary>
        private readonly object _initLock = new object();

        #region Dependency Properties
        /// <summary>
        /// Bindings must use the registered name "MediaElementUI"; the CLR wrapper below is private
        /// and only marshals to the dispatcher.
        /// </summary>
        public static readonly DependencyProperty MediaElementProperty =
          DependencyProperty.Register("MediaElementUI", typeof(UIElement), typeof(RenderWindowViewModel), new PropertyMetadata(null));

        /// <summary>
        /// All three visibility properties default to Collapsed, so nothing is shown until Show,
        /// SetConcreteRenderer or CreateDsVideoWindow makes a window visible.
        /// </summary>
        public static readonly DependencyProperty RenderViewVisibilityProperty =
            DependencyProperty.Register("RenderViewVisibility", typeof(Visibility), typeof(RenderWindowViewModel), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty DirectShowWindowVisibleProperty =
            DependencyProperty.Register("DirectShowWindowVisible", typeof(Visibility), typeof(RenderWindowViewModel), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty MediaElementWindowVisibleProperty =
            DependencyProperty.Register("MediaElementWindowVisible", typeof(Visibility), typeof(RenderWindowViewModel), new PropertyMetadata(Visibility.Collapsed));
        #endregion

        #region Properties

        private bool _disposed;
        private Visibility _renderViewVisibilityLocalProperty = Visibility.Collapsed;
        private Renderer _concreteRenderer;
        /// <summary>
        /// Null means no zoom has been set, and every zoom method then starts from the full frame
        /// (0,0,1,1).
        /// </summary>
        private Rect? _srcZoomRect;
        /// <summary>
        /// Passed to SetZoom together with the source rect; ZoomToRectAbsolute resets it to null
        /// each time.
        /// </summary>
        private Rect? _dstZoomRect;
        /// <summary>
        /// The delegate is copied into the renderer or MediaElement2D by SetConcreteRenderer, so
        /// assigning a new handler later only reaches an attached renderer after
        /// SetConcreteRenderer runs again.
        /// </summary>
        public Action<int, int> VideoImageSizeChanged;
        public bool GridObjectHidden { get; set; }

        public MediaElement2D MediaElement2D { get; set; }
        private WindowsFormsHost FormsContainer { get; set; }

        /// <summary>
        /// caching the original visibility.
        /// After a long sleep the dependency-property-visibility seems to
        /// retain after the sleep for the Direct Show Renderer, even when set
        /// to visible. The Media Foundation Renderer seems to be always visible
        /// even when set to Visibility.Collapsed
        /// </summary>
        private Visibility RenderViewVisibilityLocal
        {
            get => _renderViewVisibilityLocalProperty;
            set
            {
                // The backing field changes at once on the calling thread, even when the
                // dependency-property write below is only queued, so the checks in Show, Hide,
                // SendFrameToRenderer and TryGetValidWindowSize see the new state immediately.
                _renderViewVisibilityLocalProperty = value;
                RenderViewVisibility = value;
            }
        }
        private Visibility RenderViewVisibility
        {
            get
            {
                // Reads from another thread block on Dispatcher.Invoke, so the caller gets the
                // current value but waits for the UI thread.
                if (CheckAccess() == false)
                {
                    return Dispatcher.Invoke(() => RenderViewVisibility);
                }

                return (Visibility)GetValue(RenderViewVisibilityProperty);
            }

            set
            {
                // Writes from another thread are queued with BeginInvoke and return at once; a
                // read right afterwards can still return the old value.
                if (CheckAccess() == false)
                {
                    Dispatcher.BeginInvoke((Action)(() => RenderViewVisibility = value));
                    return;
                }
                SetValue(RenderViewVisibilityProperty, value);

            }
        }

        private UIElement MediaElementUi
        {
            get
            {
                if (CheckAccess() == false)
                {
                    return Dispatcher.Invoke(() => MediaElementUi);
                }

                return (UIElement)GetValue(MediaElementProperty);
            }

            set
            {
                if (CheckAccess() == false)
                {
                    Dispatcher.BeginInvoke((Action)(() => MediaElementUi = value));
                    return;
                }
                SetValue(MediaElementProperty, value);
            }
        }
        public bool Disposing { get; private set; }
        private bool RenderingEnabled
        {
            set
            {
                // Only the MediaElement2D path is switched here; the DirectShow renderer's
                // rendering is not touched. A null element is ignored and exceptions are logged
                // rather than rethrown.
                try
                {
                    if (MediaElement2D != null)
                    {
                        MediaElement2D.RenderingEnabled = value;
                    }
                }
                catch (Exception ex)
                {
                    Log.Info(nameof(RenderingEnabled), $"Exception: {ex}");
                }
            }
        }
        public long FramesRendered
        {
            get
            {
                // Reads the field once into a local, so a concurrent SetConcreteRenderer or
                // Dispose that clears it cannot cause a null dereference; no lock is taken.
                var temp = _concreteRenderer;
                return temp?.FramesRendered ?? 0;
            }
        }

        private Visibility DirectShowWindowVisible
        {
            get
            {
                if (CheckAccess() == false)
                {
                    return Dispatcher.Invoke(() => DirectShowWindowVisible);
                }

                return (Visibility)GetValue(DirectShowWindowVisibleProperty);
            }

            set
            {
                if (CheckAccess() == false)
                {
                    Dispatcher.BeginInvoke((Action)(() => DirectShowWindowVisible = value));
                    return;
                }
                SetValue(DirectShowWindowVisibleProperty, value);
            }
        }

        public void Hide()
        {
            try
            {
                if (_disposed)
                {
                    return;
                }

                // Checked before marshaling, so calling Hide again while already collapsed returns
                // without a dispatcher round trip.
                if (RenderViewVisibilityLocal == Visibility.Collapsed)
                {
                    return;
                }

                if (CheckAccess() == false)
                {
                    // Invoke is synchronous, so a background caller returns only after the view
                    // has been hidden.
                    Dispatcher.Invoke(Hide);
                    return;
                }

                // We must use lock here to avoid a condition where
                // obj gets disposed and then access results in exception
                lock (_initLock)
                {
                    // Hide collapses only the MediaElement window and leaves
                    // DirectShowWindowVisible as it is; the element itself is set to Hidden, which
                    // keeps its layout space.
                    RenderingEnabled = false;
                    RenderViewVisibilityLocal = Visibility.Collapsed;
                    MediaElementWindowVisible = Visibility.Collapsed;
                    if (MediaElementUi != null)
                    {
                        MediaElementUi.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception: {ex}");
            }
        }

        public void Show()
        {
            try
            {
                if (_disposed)
                {
                    return;
                }

                if (RenderViewVisibilityLocal == Visibility.Visible)
                {
                    return;
                }

                // Show is refused until a renderer is attached, because the window type it must
                // reveal comes from that renderer.
                if (_concreteRenderer == null)
                {
                    Log.Info(MethodBase.GetCurrentMethod().Name, "Can't Show VideoWindow without complete initialization of GraphAgent");
                    return;
                }

                if (CheckAccess() == false)
                {
                    Dispatcher.Invoke(Show);
                    return;
                }

                // Dispose can run between the first check and this point on the UI thread.
                if (_disposed)
                {
                    return;
                }

                // We must use lock here to avoid a condition where
                // obj gets disposed and then access results in exception
                lock (_initLock)
                {
                    // Rechecked under the lock because another thread may have cleared the
                    // renderer after the unlocked check above.
                    if (_concreteRenderer == null)
                    {
                        Log.Info(MethodBase.GetCurrentMethod().Name, "Can't Show VideoWindow without complete initialization of GraphAgent");
                        return;
                    }
                    // Rendering and local visibility are switched on before the type switch, so an
                    // unknown window type still leaves the view marked visible with neither window
                    // shown.
                    RenderingEnabled = true;
                    RenderViewVisibilityLocal = Visibility.Visible;
                    if (this._concreteRenderer != null)
                    {
                        switch (_concreteRenderer.RenderWindowType)
                        {
                            // For example, a DirectShow renderer shows the forms-host window and
                            // hides the media element, and a MediaElement2D renderer does the
                            // reverse.
                            case RenderWindowType.Directshow:
                                DirectShowWindowVisible = Visibility.Visible;
                                MediaElementWindowVisible = Visibility.Collapsed;
                                if (MediaElementUi != null)
                                {
                                    MediaElementUi.Visibility = Visibility.Hidden;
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
                                Log.Info(MethodBase.GetCurrentMethod().Name, "Unknown Type");
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception : {ex}");
            }
        }

        private Visibility MediaElementWindowVisible
        {
            get
            {
                if (CheckAccess() == false)
                {
                    return Dispatcher.Invoke(() => MediaElementWindowVisible);
                }

                return (Visibility)GetValue(MediaElementWindowVisibleProperty);
            }

            set
            {
                if (CheckAccess() == false)
                {
                    Dispatcher.BeginInvoke((Action)(() => MediaElementWindowVisible = value));
                    return;
                }
                SetValue(MediaElementWindowVisibleProperty, value);
            }
        }

        private bool _keepAspectRatioProperty = true;
        public bool KeepAspectRatio
        {
            get => _keepAspectRatioProperty;
            set
            {
                // The value is pushed into whatever is attached now; a renderer attached later
                // gets it from SetConcreteRenderer. Uniform keeps the aspect ratio and Fill
                // stretches to the view.
                lock (_initLock)
                {
                    if (_concreteRenderer != null)
                    {
                        _concreteRenderer.KeepAspectRatio = value;
                    }

                    if (MediaElement2D != null)
                    {
                        MediaElement2D.Stretch = value ? Stretch.Uniform : Stretch.Fill;
                    }
                }
                _keepAspectRatioProperty = value;
            }
        }
        #endregion

        public RenderWindowViewModel()
        {
            Disposing = false;
        }

        public void Init(WindowsFormsHost formsContainer)
        {
            // The host passed in is disposed by Dispose, so ownership moves to this object.
            FormsContainer = formsContainer;
            RenderViewVisibility = Visibility.Collapsed;
            MediaElementWindowVisible = Visibility.Collapsed;
            DirectShowWindowVisible = Visibility.Collapsed;
        }

        #region IDisposable Members
        /// <summary>
        /// Not locked: it first stops rendering and collapses every window, then raises Disposing
        /// so SetConcreteRenderer, CreateFallbackRenderer, CreateDsVideoWindow and
        /// SendFrameToRenderer bail out, and only then detaches callbacks. The renderer itself is
        /// detached but not disposed, while MediaElement2D and the host are disposed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // "Stop" everything "important"
            RenderingEnabled = false;
            RenderViewVisibility = Visibility.Collapsed;
            MediaElementWindowVisible = Visibility.Collapsed;
            DirectShowWindowVisible = Visibility.Collapsed;

            this.Disposing = true;

            if (MediaElement2D != null)
            {
                MediaElement2D.VideoImageSizeChanged = null;
                MediaElement2D.RenderingEnabled = false;
                MediaElement2D.Dispose();
                MediaElement2D = null;
            }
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

            // Set last so that Show and Hide keep working on the shutdown path until everything is
            // released.
            _disposed = true;
        }
        #endregion

        public void SetConcreteRenderer(Renderer concreteRenderer)
        {
            try
            {
                lock (_initLock)
                {
                    if (Disposing)
                    {
                        return;
                    }

                    // Unhooks the outgoing renderer so its later size events no longer reach
                    // subscribers.
                    if (_concreteRenderer != null)
                    {
                        _concreteRenderer.VideoImageSizeChanged = null;
                    }

                    _concreteRenderer = concreteRenderer;
                }

                // The element's callback is cleared as well, and is rewired below only when the
                // new renderer uses MediaElement2D.
                if (MediaElement2D != null)
                {
                    MediaElement2D.VideoImageSizeChanged = null;
                }

                // Passing null simply detaches the current renderer and its callbacks.
                if (_concreteRenderer == null)
                {
                    return;
                }

                int width = 0;
                int height = 0;
                switch (_concreteRenderer.RenderWindowType)
                {
                    case RenderWindowType.Directshow:
                        _concreteRenderer.KeepAspectRatio = this.KeepAspectRatio;
                        _concreteRenderer.VideoImageSizeChanged = this.VideoImageSizeChanged;
                        width = _concreteRenderer.VideoWidth;
                        height = _concreteRenderer.VideoHeight;

                        MediaElementWindowVisible = Visibility.Collapsed;
                        DirectShowWindowVisible = Visibility.Visible;
                        break;

                    case RenderWindowType.MediaElement2D:
                        var mediaElement2D = MediaElement2D;
                        if (mediaElement2D != null)
                        {
                            mediaElement2D.VideoImageSizeChanged = this.VideoImageSizeChanged;
                            // The element's size values are truncated to int; if no element
                            // exists, width and height stay 0 and the event reports 0x0.
                            width = (int)mediaElement2D.VideoImageWidthCopy;
                            height = (int)mediaElement2D.VideoImageHeightCopy;

                            mediaElement2D.SetStretch(this.KeepAspectRatio ? Stretch.Uniform : Stretch.Fill);
                        }


                        MediaElementWindowVisible = Visibility.Visible;
                        DirectShowWindowVisible = Visibility.Collapsed;
                        break;

                    // An unknown renderer type returns before zoom is reapplied and before any
                    // size event is raised.
                    default:
                        Log.Info(MethodBase.GetCurrentMethod().Name, "Unknown Renderer");
                        return;
                }

                // Dispose may have run while the callbacks were wired outside the lock; in that
                // case they are cleared again so no events arrive after disposal.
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

                // Reapplies the stored zoom, so switching renderers keeps the current zoomed view.
                if (_concreteRenderer?.CanZoom() == true)
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }

                FireVideoImageSizeChanged(width, height);
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception: {ex}");
            }
        }

        public void FireVideoImageSizeChanged(int width, int height)
        {
            // Always raised on the UI thread, asynchronously when called from elsewhere;
            // exceptions from subscribers are logged rather than propagated.
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((Action)(() => this.FireVideoImageSizeChanged(width, height)));
                return;
            }
            try
            {
                var handler = this.VideoImageSizeChanged;
                if (handler != null)
                {
                    handler(width, height);
                }
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception: {ex}");
            }
        }


        /// <summary>
        /// Creates the MediaElement2D once and reuses it afterwards, then publishes it through the
        /// MediaElementUI property so the view can host it. It does not attach a renderer; a later
        /// SetConcreteRenderer with the MediaElement2D type wires it up.
        /// </summary>
        public void CreateFallbackRenderer()
        {
            if (Disposing)
            {
                return;
            }
            if (CheckAccess() == false)
            {
                Dispatcher.BeginInvoke((Action)(CreateFallbackRenderer));
                return;
            }

            if (MediaElement2D == null)
            {
                MediaElement2D = new MediaElement2D();
            }

            // Skips the property write when the element is already published, avoiding a needless
            // change notification.
            if (Equals(MediaElementUi, MediaElement2D) == false)
            {
                MediaElementUi = MediaElement2D;
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 40 ms until the window reports a positive size,
        /// 30 seconds pass, disposal starts or the view stops being visible. For example, a window
        /// that reports 0x0 for about 200 ms and then 640x480 returns true after roughly six polls.
        /// On failure, the ref values hold the last size that was read.
        /// </summary>
        public bool TryGetValidWindowSize(DSVideoWindow directShowVideoWindow, ref int windowWidth, ref int windowHeight)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                // Wait until the window is ready and has a valid size
                do
                {
                    windowWidth = directShowVideoWindow.GetWidth();
                    windowHeight = directShowVideoWindow.GetHeight();
                    // The do-while sleeps at least once, even when the first read is already
                    // valid.
                    Thread.Sleep(40); // 25 FPS is sufficient no need to do this till stopwatch timeout occurs
                } while ((windowWidth < 1 || windowHeight < 1) && stopwatch.ElapsedMilliseconds < 30 * 1000 && Disposing == false && RenderViewVisibilityLocal == Visibility.Visible);
                stopwatch.Stop();
                // The loop can also end on timeout, disposal or hiding, so both are checked again
                // here before success is reported.
                if (windowWidth > 0
                    && windowHeight > 0)
                {
                    return true;
                }

                // These checks are not exclusive, so more than one reason can be logged for a
                // single failure.
                if (Disposing)
                {
                    Log.Info(MethodBase.GetCurrentMethod().Name, "Cancel because of Disposing");
                }

                if (RenderViewVisibilityLocal != Visibility.Visible)
                {
                    Log.Debug(MethodBase.GetCurrentMethod().Name, "RenderView invisible");
                }

                if (stopwatch.ElapsedMilliseconds > 30 * 1000)
                {
                    Log.Debug(MethodBase.GetCurrentMethod().Name, "Timer elapsed");
                }
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception: {ex}");
            }
            stopwatch.Stop();
            return false;
        }

        /// <summary>
        /// Marshals synchronously so a background caller receives the created window. If
        /// FormsContainer was never set by Init, the assignment throws, the error is logged and
        /// null is returned.
        /// </summary>
        public DSVideoWindowImpl CreateDsVideoWindow(Renderer renderer)
        {
            if (Disposing)
            {
                return null;
            }
            if (CheckAccess() == false)
            {
                return Dispatcher.Invoke(() => CreateDsVideoWindow(renderer));
            }
            try
            {
                if (Disposing)
                {
                    return null;
                }
                var result = new DSVideoWindowImpl(renderer);
                // Visibility is made Visible before the window is placed into the host and Create
                // is called.
                DirectShowWindowVisible = Visibility.Visible;
                RenderViewVisibilityLocal = Visibility.Visible;
                FormsContainer.Child = result;

                result.Create();

                return result;
            }
            catch (Exception ex)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, $"Exception: {ex}");
            }
            return null;
        }

        public bool SendFrameToRenderer(MediaFrame frame)
        {
            Renderer renderer;
            // Only the renderer snapshot is taken under the lock; the frame is sent outside it, so
            // slow rendering does not block Show, Hide or SetConcreteRenderer.
            lock (_initLock)
            {
                if (_concreteRenderer == null)
                {
                    return false;
                }
                if (Disposing)
                {
                    return false;
                }
                // Frames are dropped while the view is collapsed, and false is returned to the
                // caller.
                if (RenderViewVisibilityLocal == Visibility.Collapsed)
                {
                    return false;
                }
                renderer = _concreteRenderer;
            }

            return renderer?.SendFrameToRenderer(frame) == true;
        }

        /// <summary>
        /// Unlocked read, so the result can be out of date as soon as it returns.
        /// </summary>
        public bool ConcreteRendererNotNull()
        {
            return _concreteRenderer != null;
        }

        #region Zoom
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

        /// <summary>
        /// zoomCenter is relative to the current view (0..1) and zoomfaktor is a relative
        /// multiplier that keeps the point under zoomCenter fixed. For example, with the full
        /// frame, center (0.5,0.5) and factor 2, the new width is 0.5 and the offset is 0.5 - 0.25
        /// = 0.25, giving (0.25,0.25,0.5,0.5). A negative factor gives a negative width, which the
        /// Rect constructor rejects by throwing.
        /// </summary>
        public void ZoomToPoint(Point zoomCenter, double zoomfaktor)
        {
            var srcZoomRect = new Rect(0.0, 0.0, 1.0, 1.0);
            if (_srcZoomRect.HasValue)
            {
                srcZoomRect = _srcZoomRect.Value;
            }

            var newWidth = srcZoomRect.Width / zoomfaktor;
            var newHeight = srcZoomRect.Height / zoomfaktor;

            var zoomCenterAbsX = zoomCenter.X * srcZoomRect.Width;
            var zoomCenterAbsY = zoomCenter.Y * srcZoomRect.Height;
            var offsetAbsX = zoomCenterAbsX - zoomCenterAbsX / zoomfaktor;
            var offsetAbsY = zoomCenterAbsY - zoomCenterAbsY / zoomfaktor;

            var newLeft = offsetAbsX + srcZoomRect.X;
            var newTop = offsetAbsY + srcZoomRect.Y;

            srcZoomRect = new Rect(newLeft, newTop, newWidth, newHeight);
            ZoomToRectAbsolute(srcZoomRect);
        }

        /// <summary>
        /// targetRect is relative to the current view and is mapped into absolute coordinates. For
        /// example, a current rect of (0.25,0.25,0.5,0.5) with target (0.5,0,0.5,0.5) yields width
        /// 0.25, left 0.5*0.5+0.25 = 0.5 and top 0.25, giving (0.5,0.25,0.25,0.25).
        /// </summary>
        public void ZoomToRect(Rect targetRect)
        {
            var srcZoomRect = new Rect(0.0, 0.0, 1.0, 1.0);
            if (_srcZoomRect.HasValue)
            {
                srcZoomRect = _srcZoomRect.Value;
            }

            var absWidth = targetRect.Width * srcZoomRect.Width;
            var absHeight = targetRect.Height * srcZoomRect.Height;
            var absLeft = targetRect.X * srcZoomRect.Width + srcZoomRect.X;
            var absTop = targetRect.Y * srcZoomRect.Height + srcZoomRect.Y;

            targetRect = new Rect(absLeft, absTop, absWidth, absHeight);
            ZoomToRectAbsolute(targetRect);
        }

        public void ZoomToRectAbsolute(Rect targetRect)
        {
            // Order matters: the rect is first enlarged around its center, then shifted inside the
            // image, and CheckBounds can still fall back to the previous zoom if it remains too
            // small.
            RestrictZoomAndEnsureCenter(ref targetRect);
            CheckBounds(ref targetRect);

            if (targetRect == _srcZoomRect)
            {
                return;
            }

            // The zoom is stored even when no renderer can zoom yet, so SetConcreteRenderer or
            // CheckZoom applies it later.
            _srcZoomRect = targetRect;
            _dstZoomRect = null;
            lock (_initLock)
            {
                if (_concreteRenderer?.CanZoom() == true)
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }
            }
        }

        /// <summary>
        /// Re-sends the stored zoom to the current renderer; nothing is sent if no zoom was ever
        /// set.
        /// </summary>
        public void CheckZoom()
        {
            lock (_initLock)
            {
                if (_concreteRenderer?.CanZoom() == true
                    && _srcZoomRect.HasValue)
                {
                    _concreteRenderer.SetZoom(_srcZoomRect, _dstZoomRect);
                }
            }
        }

        /// <summary>
        /// The translation is given in fractions of the current view size. For example, rect
        /// (0.25,0.25,0.5,0.5) with translatex 0.2 gets left 0.35; with translatex 1.0 the left
        /// becomes 0.75 and the right edge 1.25, so CheckBounds pulls X back to 0.5.
        /// </summary>
        public void MoveZoomWindow(double translatex, double translatey)
        {
            var srcZoomRect = new Rect(0.0, 0.0, 1.0, 1.0);
            if (_srcZoomRect.HasValue)
            {
                srcZoomRect = _srcZoomRect.Value;
            }

            //apply translatien
            var newLeft = srcZoomRect.X + translatex * srcZoomRect.Width;
            var newTop = srcZoomRect.Y + translatey * srcZoomRect.Height;

            srcZoomRect = new Rect(newLeft, newTop, srcZoomRect.Width, srcZoomRect.Height);
            ZoomToRectAbsolute(srcZoomRect);
        }

        /// <summary>
        /// Performs the inverse of GetAbsoluteZoom and always produces a square rect. For example,
        /// ZoomFactor 4 with InverseTopLeft (-0.5,-0.25) gives (0.5,0.25,0.25,0.25). A factor of 0
        /// gives infinite sizes, which CheckBounds clamps to the full frame.
        /// </summary>
        public void SetAbsoluteZoom(ZoomInfo zoominfo)
        {
            var left = -zoominfo.InverseTopLeft.X;
            var top = -zoominfo.InverseTopLeft.Y;
            var width = 1 / zoominfo.ZoomFactor;
            var height = 1 / zoominfo.ZoomFactor;

            var targetRect = new Rect(left, top, width, height);
            ZoomToRectAbsolute(targetRect);
        }

        /// <summary>
        /// Raises the shorter side to ZOOM_MIN_VALUE and scales the other side by the same ratio,
        /// keeping the original center. For example, (0.45,0.45,0.05,0.1) becomes width 0.09001 and
        /// height 0.18002 around center (0.475,0.5), so X ≈ 0.43 and Y ≈ 0.41.
        /// </summary>
        private void RestrictZoomAndEnsureCenter(ref Rect rect)
        {
            // Do not zoom more than ZOOM_MIN_VALUE!
            if (rect.Width < ZOOM_MIN_VALUE
                || rect.Height < ZOOM_MIN_VALUE)
            {
                if (rect.Width > EPSILON
                    && rect.Height > EPSILON)
                {
                    var center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    if (rect.Width < rect.Height)
                    {
                        // higher than wide scale width and calc height
                        rect.Height = rect.Height * (ZOOM_MIN_VALUE / rect.Width);
                        rect.Width = ZOOM_MIN_VALUE;
                    }
                    else
                    {
                        // wider than high scale height and calc width
                        rect.Width = rect.Width * (ZOOM_MIN_VALUE / rect.Height);
                        rect.Height = ZOOM_MIN_VALUE;
                    }

                    // correct origin --> center rect
                    rect.X = center.X - rect.Width / 2;
                    rect.Y = center.Y - rect.Height / 2;
                }
            }
        }

        /// <summary>
        /// Clamps the origin to 0 and the size to 1, then shifts the rect back inside the image.
        /// For example, (0.9,0.1,0.3,0.3) has a right edge of 1.2 and is moved to X 0.7.
        /// </summary>
        private void CheckBounds(ref Rect rect)
        {
            // Make sure the rect is inside the image itself
            if (rect.X < 0.0)
            {
                rect.X = 0.0;
            }
            if (rect.Y < 0.0)
            {
                rect.Y = 0.0;
            }
            if (rect.Width > 1.0)
            {
                rect.Width = 1.0;
            }
            if (rect.Height > 1.0)
            {
                rect.Height = 1.0;
            }
            if (rect.Right > 1.0)
            {
                rect.X = 1.0 - rect.Width;
            }
            if (rect.Bottom > 1.0)
            {
                rect.Y = 1.0 - rect.Height;
            }

            // A rect that is still below the minimum, such as a degenerate one skipped by
            // RestrictZoomAndEnsureCenter, is replaced by the previous zoom or by the full frame.
            if (rect.Width < ZOOM_MIN_VALUE
                || rect.Height < ZOOM_MIN_VALUE)
            {
                if (_srcZoomRect.HasValue)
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
        /// Uses only the width of the stored rect as the factor, so a rect whose height differs
        /// from its width comes back from SetAbsoluteZoom as a square. For example,
        /// (0.5,0.25,0.25,0.25) yields the point (-0.5,-0.25) and factor 4.
        /// </summary>
        public ZoomInfo GetAbsoluteZoom()
        {
            var result = new ZoomInfo();
            if (_srcZoomRect.HasValue)
            {
                var factor = _srcZoomRect.Value.Right - _srcZoomRect.Value.Left;
                result = new ZoomInfo(new Point(-_srcZoomRect.Value.Left, -_srcZoomRect.Value.Top), 1 / factor);
            }
            return result;
        }

        /// <summary>
        /// Returns the full frame (0,0,1,1) when no zoom has been set.
        /// </summary>
        public Rect GetAbsoluteZoomRect()
        {
            var result = new Rect(0.0, 0.0, 1.0, 1.0);
            if (_srcZoomRect.HasValue)
            {
                result = _srcZoomRect.Value;
            }
            return result;
        }
        #endregion
    }
}
