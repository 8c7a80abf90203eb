/*
 * Hosts Windows Forms content in WPF, clips the hosted native window to the visible viewport of
 * its nearest ScrollViewer ancestor, and turns non-client hit-test messages into tap and
 * double-tap events. Loaded, LayoutUpdated, render, size and visibility changes rerun
 * CheckIfClippingIsNeeded, which stores the found ScrollViewer and sets _clippingEnabled.
 * OnWindowPositionChanged records the host's bounding box and, when clipping is enabled,
 * ClipToScrollViewer computes the overlap in screen coordinates and SetRegion applies it as the
 * window region, skipping repeats. Taps are counted in WndProc and reported by a 250 ms one-shot
 * timer. Dispose runs on the UI thread, moves focus to an ancestor, releases the keyboard input
 * site and unsubscribes the handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using SolneDor.Base;
using SolneDor.Media;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Timer = System.Timers.Timer;

namespace SolneDor.Controls
{
    public class ClippableWindowsFormsHost : WindowsFormsHost
    {
        /// <summary>
        /// Win32 message id for non-client hit testing, intercepted by WndProc to count taps.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        /// <summary>
        /// Every exception caught in this class is logged here at Info level and not rethrown.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Window _topLevelWindowProperty;
        /// <summary>
        /// Last rectangle passed to OnWindowPositionChanged; ClipToUIElement intersects with it.
        /// </summary>
        private Rect _boundingBoxFormHost;
        private bool _disposed;
        /// <summary>
        /// True after the last check found a ScrollViewer ancestor and the host has not since
        /// become hidden; gates clipping in OnWindowPositionChanged.
        /// </summary>
        private bool _clippingEnabled;

        /// <summary>
        /// Narrows each coordinate from double to float for System.Drawing regions, e.g. Rect(10.5,
        /// 20, 30, 40) becomes RectangleF(10.5f, 20f, 30f, 40f).
        /// </summary>
        public static RectangleF ConvertRect(Rect r)
        {
            return new RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);
        }

        /// <summary>
        /// Resolved again on every read, so it follows the host into another window; null while the
        /// host is not inside a window.
        /// </summary>
        private Window TopLevelWindow
        {
            get
            {
                _topLevelWindowProperty = Window.GetWindow(this);
                return _topLevelWindowProperty;
            }
        }

        private ScrollViewer ClippingScrollviewer { get; set; }

        public ClippableWindowsFormsHost()
        {
            IsVisibleChanged += OnVisibleChanged;
            Loaded += OnLoaded;
            LayoutUpdated += OnLayoutUpdated;
            // One-shot 250 ms timer: each hit test restarts it, so it elapses only after 250 ms
            // without a further hit test.
            _timer = new Timer(250);
            _timer.AutoReset = false;
            _timer.Elapsed += TimerOnElapsed;
        }


        public event Action TouchDoubleTap;
        public event Action TouchTap;
        private Timer _timer;
        /// <summary>
        /// Hit tests since the last elapse; incremented by WndProc and reset by TimerOnElapsed.
        /// </summary>
        private int _tapCounter;

        /// <summary>
        /// System.Timers.Timer without a synchronizing object raises Elapsed on a thread-pool
        /// thread, so both events go through the Dispatcher. Two hit tests within the window set
        /// dblTap and give TouchTap followed by TouchDoubleTap; a single one gives only TouchTap.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            var dblTap = _tapCounter > 1;
            _tapCounter = 0;
            Dispatcher?.Invoke(() =>
            {
                TouchTap?.Invoke();
            });
            if (dblTap)
            {
                Dispatcher?.Invoke(() =>
                {
                    TouchDoubleTap?.Invoke();
                });
            }
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_NCHITTEST)
            {
                // Every hit test counts and restarts the timer; the message is answered with zero
                // and not passed on to the base handler.
                _tapCounter++;
                _timer.Stop();
                _timer.Start();
                return IntPtr.Zero;
            }

            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Each cleanup step has its own try block so a failure is logged and the later steps still
        /// run; _disposed is set at the end even after logged failures.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Off the UI thread the call is re-issued through DelegateUtils.Invoke with the same
            // argument, and this invocation returns.
            if (!Base.DelegateUtils.CheckAccess())
            {
                Base.DelegateUtils.Invoke(new Action<bool>(Dispose), disposing);
                return;
            }

            try
            {
                // A repeated call returns here and skips every later step.
                if (_disposed)
                {
                    return;
                }

                _timer.Dispose();
                // Walks visual ancestors and focuses the first focusable one, so keyboard focus
                // moves onto a WPF element before the host goes away.
                for (var parentElementInWPFTree = VisualTreeHelper.GetParent(this) as UIElement;
                    parentElementInWPFTree != null;
                    parentElementInWPFTree =
                        VisualTreeHelper.GetParent(parentElementInWPFTree) as UIElement)
                {
                    if (parentElementInWPFTree.Focusable)
                    {
                        parentElementInWPFTree.Focus();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception: " + e);
            }

            try
            {
                // Unregisters the host from its keyboard input site, then sets the site's private
                // _sinkElement field to null when its type has one; without that field only the
                // unregister happens.
                var keyboardInputSite = ((IKeyboardInputSink)this).KeyboardInputSite;
                if (keyboardInputSite != null)
                {
                    keyboardInputSite.Unregister();
                    var propInfo = keyboardInputSite.GetType().GetField("_sinkElement",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                    if (propInfo != null)
                    {
                        propInfo.SetValue(keyboardInputSite, null);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception: " + e);
            }

            try
            {
                // Unsubscribes the three handlers added in the constructor before the base
                // disposal.
                IsVisibleChanged -= OnVisibleChanged;
                Loaded -= OnLoaded;
                LayoutUpdated -= OnLayoutUpdated;
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception: " + e);
            }

            _disposed = true;
 
        }

        /// <summary>
        /// Fires after every layout pass, so the ScrollViewer lookup reruns often.
        /// </summary>
        public void OnLayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                CheckIfClippingIsNeeded();
            }
            catch (Exception exception)
            {
                Log.Info("OnParentLayoutUpdated", "Exception: " + exception);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            CheckIfClippingIsNeeded();
        }

        /// <summary>
        /// Becoming visible rechecks for a ScrollViewer; becoming hidden only clears
        /// _clippingEnabled and leaves the current window region in place.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var visible = (bool)e.NewValue;
                if (visible)
                {
                    CheckIfClippingIsNeeded();
                }
                else
                {
                    DisableClipping();
                }
            }
            catch (Exception exception)
            {
                Log.Info("OnVisibleChanged", "Exception: " + exception);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            { 
                CheckIfClippingIsNeeded();
            }
            catch (Exception exception)
            {
                Log.Info("OnRender", "Exception: " + exception);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CheckIfClippingIsNeeded();
        }
        
        
        /// <summary>
        /// Starts at the logical Parent, then follows visual parents, stopping at the first
        /// ScrollViewer or at the first ancestor that is not a FrameworkElement, so the list holds
        /// at most one entry. Returns null when none is found or on an exception.
        /// </summary>
        private ScrollViewer FindScrollViewer()
        {
            try
            {
                var parentList = new List<ScrollViewer>();
                for (var parentElementInWPFTree = Parent as FrameworkElement;
                    parentElementInWPFTree != null;
                    parentElementInWPFTree =
                        VisualTreeHelper.GetParent(parentElementInWPFTree) as FrameworkElement)
                {
                    if (parentElementInWPFTree is ScrollViewer)
                    {
                        parentList.Add((ScrollViewer)parentElementInWPFTree);
                        break;
                    }
                }

                if (parentList.Count <= 0)
                {
                    return null;
                }

                var clipControl = parentList[0];
                return clipControl;
            }
            catch (Exception exception)
            {
                Log.Info("FindScrollViewer", "Exception: " + exception);
            }

            return null;
        }

        /// <summary>
        /// Refreshes ClippingScrollviewer and sets _clippingEnabled to whether one was found; it
        /// sets no region itself.
        /// </summary>
        private void CheckIfClippingIsNeeded()
        {
            try
            {
                ClippingScrollviewer = FindScrollViewer();

                if (ClippingScrollviewer == null)
                {
                    _clippingEnabled = false;
                    return;
                }

                _clippingEnabled = true;
            }
            catch (Exception exception)
            {
                Log.Info("CheckIfClippingIsNeeded", "Exception: " + exception);
            }
        }

        private void DisableClipping()
        {
            _clippingEnabled = false;
        }

        /// <summary>
        /// The box is stored before the checks so ClipToUIElement sees the latest one even while
        /// clipping is off; clipping runs only with a ScrollViewer, enabled clipping and a
        /// containing window.
        /// </summary>
        protected override void OnWindowPositionChanged(Rect recBoundingBox)
        {
            base.OnWindowPositionChanged(recBoundingBox);
            try
            {
                _boundingBoxFormHost = recBoundingBox;
                if (ClippingScrollviewer == null || !_clippingEnabled || TopLevelWindow == null)
                {
                    return;
                }

                ClipToScrollViewer(ClippingScrollviewer);
            }
            catch (Exception exception)
            {
                Log.Info("OnWindowPositionChanged", "Exception: " + exception);
            }
        }
        

        /// <summary>
        /// Works in screen coordinates from PointToScreen: a viewport at (100,100) of 200x100 and a
        /// host at (250,150) of 100x100 overlap in (250,150) 50x50, which, shifted by the host
        /// origin, gives the region (0,0) 50x50.
        /// </summary>
        public void ClipToScrollViewer(ScrollViewer clippingControl)
        {
            try
            {
                var clippingControlOrigin = clippingControl.PointToScreen(new Point(0, 0));
                var clippingRect = new Rect(clippingControlOrigin, clippingControl.PointToScreen(new Point(clippingControl.ViewportWidth, clippingControl.ViewportHeight)));

                var thisScreen = PointToScreen(new Point(0, 0));
                var osdOrigin = new Rect(thisScreen, PointToScreen(new Point(this.ActualWidth, this.ActualHeight)));
                var intersect = Rect.Intersect(clippingRect, osdOrigin);
                Rect intersectWindowClipping;
                if (!intersect.IsEmpty)
                {
                    var inverseClippingTopLeft = new Point(intersect.X - thisScreen.X, intersect.Y - thisScreen.Y);
                    intersectWindowClipping = new Rect(inverseClippingTopLeft, new Size(intersect.Width, intersect.Height));
                }
                else
                {
                    // With no overlap, a 1x1 region is placed at the host point matching the
                    // screen origin instead of an empty region.
                    intersectWindowClipping = new Rect(PointFromScreen(new Point(0, 0)), new Size(1, 1));
                }
                Log.Debug("ClipToUIElement", "ScrollArea: " + clippingRect);
                Log.Debug("ClipToUIElement", "OSDWindow: " + osdOrigin);
                Log.Debug("ClipToUIElement", "Intersect: " + intersect);
                Log.Debug("ClipToUIElement", "IntersectWindowClipping: " + intersectWindowClipping);
                SetRegion(intersectWindowClipping);

            }
            catch (Exception exception)
            {
                Log.Info("ClipToUIElement", "Exception: " + exception);
            }

        }

        /// <summary>
        /// Works in top-level window coordinates: the control's bounds, or its viewport size for a
        /// ScrollViewer, are intersected with _boundingBoxFormHost and, when they overlap, mapped
        /// back into host coordinates; an empty result is passed to SetRegion unchanged.
        /// </summary>
        public void ClipToUIElement(FrameworkElement clippingControl)
        {
            try
            {
                var transformToAncestor = clippingControl.TransformToAncestor(TopLevelWindow);
                var width = clippingControl.ActualWidth;
                var height = clippingControl.ActualHeight;

                if (clippingControl is ScrollViewer scrollViewer)
                {
                    width = scrollViewer.ViewportWidth;
                    height = scrollViewer.ViewportHeight;
                }

                var rectangle1 = new Rect(new Size(width, height));
                var transformBounds = transformToAncestor.TransformBounds(rectangle1);
                var intersect = Rect.Intersect(transformBounds, _boundingBoxFormHost);
                if (!intersect.IsEmpty)
                {
                    var transform2 = TopLevelWindow.TransformToDescendant(this);
                    intersect = transform2.TransformBounds(intersect);
                }
                Log.Info("ClipToUIElement", "IntersectWindowClipping: " + intersect);
                SetRegion(intersect);
            }
            catch (Exception exception)
            {
                Log.Info("ClipToUIElement", "Exception: " + exception);
            }
        }

        /// <summary>
        /// Region last requested, compared in SetRegion so SetWindowRgn runs only when the
        /// rectangle changes.
        /// </summary>
        private RectangleF _lastRegion;

        /// <summary>
        /// Converts the rect and calls SetWindowRgn with redraw only when it differs from
        /// _lastRegion. The Graphics created from the hosted handle is needed by Region.GetHrgn and
        /// is disposed after use.
        /// </summary>
        private void SetRegion(Rect intersect)
        {
            try
            {
                using (var graph = Graphics.FromHwnd(Handle))
                {
                    var newRegion = ConvertRect(intersect);
                    if (_lastRegion != newRegion)
                    {
                        NativeMethods.SetWindowRgn(Handle, new Region(newRegion).GetHrgn(graph), true);
                    }

                    _lastRegion = newRegion;
                }
            }
            catch (Exception exception)
            {
                Log.Info("SetRegion", "Exception: " + exception);
            }
        }
    }
}
