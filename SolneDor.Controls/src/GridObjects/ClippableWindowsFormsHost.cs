using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Media.DirectShowRenderer;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace SolneDor.Controls.GridObjects
{
  /// <summary>
  ///   Erweiterung von <see cref="WindowsFormsHost" />.
  ///   Beinhaltet Erweiterungen, um das <see cref="System.Windows.Forms.Control" /> rechteckig clippen zu können.
  /// </summary>
  public class ClippableWindowsFormsHost : WindowsFormsHost
  {
    #region Fields

    /// <summary>
    /// Each of these hit-test messages that reaches WndProc is counted as one tap.
    /// </summary>
    private const int WM_NCHITTEST = 0x0084;
    /// <summary>
    /// Overwritten on every read of TopLevelWindow, so it never holds a value older than the last
    /// read.
    /// </summary>
    private Window _topLevelWindowProperty;
    private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private Rect _boundingBoxFormHost;
    private bool _disposed = false;
    private bool _clippingEnabled;
    private RectangleF _lastRegion;
    private System.Timers.Timer _timer;
    private int _tapCounter;

    #endregion

    /// <summary>
    ///   Konvertiert eine <see cref="Rect" /> zu einer <see cref="RectangleF" />;
    /// </summary>
    /// <param name="r">Das <see cref="Rect" />, das konvertiert werden soll.</param>
    /// <returns>Das Konvertierte <see cref="RectangleF" />.</returns>
    public static RectangleF ConvertRect(Rect r) => new RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);

    #region Properties

    /// <summary>
    ///   Macht das Fenster, in dem dies <see cref="ClippableWindowsFormsHost" /> enthalten ist.
    /// </summary>
    private Window TopLevelWindow
    {
      // Calls Window.GetWindow on every read, so a host that has been moved or detached returns
      // its current window or null.
      get
      {
        //Falls die Referenz auf das Fenster zu einem beliebigen Zeitpunkt null wird,
        //wir versucht, das Fenster erneut zu machen mit dem Aufruf von: Window.GetWindow(this) != null.
        _topLevelWindowProperty = Window.GetWindow(this);
        return _topLevelWindowProperty;
      }
    }

    /// <summary>
    /// Gets or sets value of ClippingScrollviewer
    /// </summary>
    private ScrollViewer ClippingScrollviewer { get; set; }

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ClippableWindowsFormsHost"/> class.
    /// </summary>
    public ClippableWindowsFormsHost ()
    {
      IsVisibleChanged += OnVisibleChanged;
      Loaded += OnLoaded;
      LayoutUpdated += OnLayoutUpdated;

      // A one-shot 250 ms timer. Hits less than 250 ms apart fall into one burst, and Elapsed
      // fires once, 250 ms after the last hit.
      _timer = new System.Timers.Timer(250);
      _timer.AutoReset = false;
      _timer.Elapsed += TimerOnElapsed;
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a pool thread, so both events are marshalled to the
    /// dispatcher. TouchTap is always raised, and two or more hits also raise TouchDoubleTap after
    /// it.
    /// </summary>
    private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      var doubleTap = _tapCounter > 1;
      _tapCounter = 0;
      Dispatcher?.Invoke(() =>
      {
        TouchTap?.Invoke();
      });

      if (doubleTap)
      {
        Dispatcher?.Invoke(() =>
        {
          TouchDoubleTap?.Invoke();
        });
      }
    }

    /// <summary>
    /// Restarting the timer on every hit-test extends the burst. These messages never reach the
    /// base handler.
    /// </summary>
    protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (msg == WM_NCHITTEST)
      {
        _tapCounter++;
        _timer.Stop();
        _timer.Start();
        return IntPtr.Zero;
      }
      return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
    }
    #endregion

    /// <summary>
    ///   Eine Methode, die aufgerufen wird, wenn sich die Fenster-Position ändert!
    /// </summary>
    /// <param name="recBoundingBox">Die Position.</param>
    protected override void OnWindowPositionChanged(Rect recBoundingBox)
    {
      // The bounds are stored even when clipping is off, because ClipToUIElement later intersects
      // with the last stored bounds.
      base.OnWindowPositionChanged(recBoundingBox);

      try
      {
        _boundingBoxFormHost = recBoundingBox;

        // Clips only while a ScrollViewer ancestor was found, clipping is enabled and the host
        // sits inside a window.
        if (ClippingScrollviewer == null || !_clippingEnabled || TopLevelWindow == null)
          return;

        ClipToScrollViewer(ClippingScrollviewer);
      }
      catch (Exception e)
      {
        Log.Info(nameof(OnWindowPositionChanged), @"Exception: " + e);
      }
    }

    protected override void Dispose(bool disposing)
    {
      // A call from a thread without access is re-dispatched through DelegateUtils and does no
      // work on the calling thread.
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke((Action<bool>)Dispose, disposing);
        return;
      }

      try
      {
        // On a repeated call this return leaves Dispose entirely, so none of the later steps run
        // again.
        if (_disposed)
          return;

        _timer.Dispose();

        // Try to transfer keyboard focus immediately to prevent race condition where another control can steal the focus after this window has been disposed.
        for (UIElement elt = VisualTreeHelper.GetParent(this) as UIElement; elt != null; elt = VisualTreeHelper.GetParent(elt) as UIElement)
        {
          if (elt.Focusable)
          {
            elt.Focus();
            break;
          }
        }
      }
      catch (Exception e)
      {
        Log.Info(@"Dispose", @"Exception: " + e);
      }

      try
      {
        // Each cleanup stage has its own try, so a failure in one does not skip the others. The
        // site is unregistered, and its private _sinkElement is cleared by reflection so it no
        // longer refers to this host. If that field is not found, the clearing step is skipped.
        var site = ((IKeyboardInputSink)this).KeyboardInputSite;
        if (site != null)
        {
          site.Unregister();
          var fieldSinkElement = site.GetType().GetField(@"_sinkElement", BindingFlags.NonPublic | BindingFlags.Instance);
          fieldSinkElement?.SetValue(site, null);
        }
      }
      catch (Exception e)
      {
        Log.Info(@"Dispose", @"Exception: " + e);
      }

      try
      {
        // Handlers are removed before base disposal so that no layout or visibility callback
        // reaches a disposed host.
        IsVisibleChanged -= OnVisibleChanged;
        Loaded -= OnLoaded;
        LayoutUpdated -= OnLayoutUpdated;

        base.Dispose(disposing);
      }
      catch (Exception e)
      {
        Log.Info(@"Dispose", @"Exception: " + e);
      }
      // Set even if any earlier step threw.
      _disposed = true;
    }

    public void OnLayoutUpdated(object sender, EventArgs e)
    {
      try
      {
        CheckIfClippingIsNeeded();
      }
      catch (Exception ex)
      {
        Log.Info(@"OnParentLayoutUpdated", @"Exception: " + ex);
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Left unhandled on purpose so that other Loaded handlers still run.
      e.Handled = false;
      CheckIfClippingIsNeeded();
    }

    /// <summary>
    ///   Behandelt das Event, wenn der Wert der Eigenschaft
    ///   <see cref="UIElement.IsVisible" /> sich ändert.
    /// </summary>
    private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        // Becoming visible repeats the ancestor search; hiding only turns the flag off, and the
        // last region set stays applied.
        if ((bool)e.NewValue)
          CheckIfClippingIsNeeded();
        else
          DisableClipping();
      }
      catch (Exception ex)
      {
        Log.Info(nameof(OnVisibleChanged), @"Exception: " + ex);
      }
    }

    /// <summary>
    ///   Behandelt das Event, welches aufgerufen wird, wenn sich
    ///   irgendetwas optisch ändert.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      try
      {
        // Render, layout and size changes only refresh the ScrollViewer lookup. The region itself
        // is applied only in OnWindowPositionChanged.
        CheckIfClippingIsNeeded();
      }
      catch (Exception ex)
      {
        Log.Info(nameof(OnRender), @"Exception: " + ex);
      }
    }

    /// <summary>
    ///   Handles the size change information for the element.
    /// </summary>
    /// <param name="sizeInfo"> The size change information about the element. </param>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);
      CheckIfClippingIsNeeded();
    }

    /// <summary>
    ///   Versucht den ScrollViewer zu finden. Nimmt dazu die Entire Visual Parent Chain.
    /// </summary>
    /// <returns>Gibt den ScrollViewer des Kindes zurück.</returns>
    private ScrollViewer FindScrollViewer()
    {
      try
      {
        var svs = new System.Collections.Generic.List<ScrollViewer>();

        // The search starts at the logical Parent and then walks visual parents. The first
        // ScrollViewer wins, and if Parent is not a FrameworkElement the result is null.
        for (var elt = Parent as FrameworkElement; elt != null; elt = VisualTreeHelper.GetParent(elt) as FrameworkElement)
        {
          if (elt is ScrollViewer viewer)
          {
            svs.Add(viewer);
            break;
          }
        }

        if (svs.Count <= 0)
          return null;

        return svs[0];
      }
      catch (Exception ex)
      {
        Log.Info(nameof(FindScrollViewer), @"Exception: " + ex);
      }

      return null;
    }

    /// <summary>
    ///   Überprüft, ob es irgendeinen ScrollViewer in der Entire Visual Parent Chain gibt.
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
      catch (Exception e)
      {
        Log.Info(nameof(CheckIfClippingIsNeeded), @"Exception: " + e);
      }
    }

    /// <summary>
    ///   Damit wird das Clipping deaktiviert.
    /// </summary>
    private void DisableClipping() => _clippingEnabled = false;

    /// <summary>
    ///   Clippt das <see cref="WindowsFormsHost" /> steuerung rechteckig im Bezug des übergeben Scroll Viewers.
    /// </summary>
    /// <param name="clippingControl">Der Scroll Viewer, in dem geclippt werden soll.</param>
    public void ClipToScrollViewer(ScrollViewer clippingControl)
    {
      try
      {
        // Both rectangles are in screen coordinates, and the viewport size is used for the scroll
        // area. Example: a scroll area at (100,100) of size 400x300 and a host at (450,150) of
        // size 200x100 intersect in (450,150,50,100), which becomes the local rectangle
        // (0,0,50,100).
        var scrollAreaOrigin = clippingControl.PointToScreen(new Point(0, 0));

        var scrollArea = new Rect(scrollAreaOrigin,
                                  clippingControl.PointToScreen(new Point(clippingControl.ViewportWidth, clippingControl.ViewportHeight)));

        var osdWindow = new Rect(PointToScreen(new Point(0, 0)),
                                 PointToScreen(new Point(ActualWidth, ActualHeight)));

        var intersect = Rect.Intersect(scrollArea, osdWindow);

        Rect intersectWindowClipping;

        // When nothing overlaps, a 1x1 rectangle is used in place of an empty one.
        if (!intersect.IsEmpty)
          intersectWindowClipping = new Rect(new Point(intersect.X - osdWindow.X, intersect.Y - osdWindow.Y), new Size(intersect.Width, intersect.Height));
        else
          intersectWindowClipping = new Rect(PointFromScreen(new Point(0, 0)), new Size(1, 1));

        Log.Debug(nameof(ClipToUIElement), @"ScrollArea: " + scrollArea);
        Log.Debug(nameof(ClipToUIElement), @"OSDWindow: " + osdWindow);
        Log.Debug(nameof(ClipToUIElement), @"Intersect: " + intersect);
        Log.Debug(nameof(ClipToUIElement), @"IntersectWindowClipping: " + intersectWindowClipping);

        SetRegion(intersectWindowClipping);
      }
      catch (Exception e)
      {
        Log.Info(nameof(ClipToUIElement), @"Exception: " + e);
      }
    }

    /// <summary>
    ///   Clippt das <see cref="WindowsFormsHost" /> Steuerelement rechteckig in bezug eines gegeben <see cref="FrameworkElement" />.
    /// </summary>
    /// <param name="clippingControl">Das <see cref="FrameworkElement" />, in bezug auf welches geclippt wird.</param>
    public void ClipToUIElement(FrameworkElement clippingControl)
    {
      try
      {
        // Works in window coordinates and intersects with the bounds last passed to
        // OnWindowPositionChanged. A ScrollViewer contributes its viewport size instead of its
        // actual size.
        var t = clippingControl.TransformToAncestor(TopLevelWindow);

        var controlHeight = clippingControl.ActualHeight;
        var controlWidth = clippingControl.ActualWidth;

        if (clippingControl is ScrollViewer scrollViewer)
        {
          controlWidth = scrollViewer.ViewportWidth;
          controlHeight = scrollViewer.ViewportHeight;
        }

        var bbElt = new Rect(new Size(controlWidth, controlHeight));

        bbElt = t.TransformBounds(bbElt);

        var intersect = Rect.Intersect(bbElt, _boundingBoxFormHost);

        // An empty intersection is passed to SetRegion without transformation.
        if (!intersect.IsEmpty)
          intersect = TopLevelWindow.TransformToDescendant(this).TransformBounds(intersect);

        Log.Info(nameof(ClipToUIElement), @"IntersectWindowClipping: " + intersect);

        SetRegion(intersect);
      }
      catch (Exception e)
      {
        Log.Info(nameof(ClipToUIElement), @"Exception: " + e);
      }
    }

    /// <summary>
    ///   Setzt den Rahmen für das Reset mit einem gegebenem <see cref="Rect" />.
    /// </summary>
    /// <param name="intersect">Das <see cref="Rect" />, um mit diesem den Rahmen zu setzen.</param>
    private void SetRegion(Rect intersect)
    {
      try
      {
        using (var gfx = Graphics.FromHwnd(Handle))
        {
          var convertRectangle = ConvertRect(intersect);

          // SetWindowRgn is called only when the rectangle differs from the last one applied. The
          // true argument makes the window redraw.
          if (_lastRegion != convertRectangle)
            NativeMethods.SetWindowRgn(Handle, new Region(convertRectangle).GetHrgn(gfx), true);

          _lastRegion = convertRectangle;
        }
      }
      catch (Exception e)
      {
        Log.Info(nameof(SetRegion), @"Exception: " + e);
      }
    }

    /// <summary>
    /// Raised on the dispatcher thread after TouchTap for a burst of two or more hits.
    /// </summary>
    public event Action TouchDoubleTap;

    /// <summary>
    /// Raised on the dispatcher thread once per burst of hits, including bursts that also count as
    /// a double tap.
    /// </summary>
    public event Action TouchTap;
  
    private static class NativeMethods
    {
      /// <summary>
      /// Gives the window the region as its visible part; the system owns the region afterwards.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("user32.dll")]
      public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);
    }
  }
}
