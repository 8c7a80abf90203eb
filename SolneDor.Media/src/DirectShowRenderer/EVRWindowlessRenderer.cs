/*
 * Drives a pooled EVR filter in windowless mode inside a DirectShow graph, drawing into a window
 * handle obtained from the render window view model. Create borrows an EVR entry from EVRFactory,
 * binds it to the window, adds the filter to the graph and sets the first destination rectangle;
 * Configure then reads the native video size and clears the sync source. The KeepAspectRatio
 * setter, UpdateVideoWindow and Configure all end in UpdateImageVideoSize, which recomputes the
 * displayed size and raises VideoImageSizeChanged. Dispose disables the entry and hands it back to
 * the factory, after which the guarded members return early.
 */
using DirectShowLib;
using MediaFoundation.Misc;
using SolneDor.Base;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Application = System.Windows.Application;

namespace SolneDor.Media.DirectShowRenderer
{
  /// <summary>
  /// Is not marked as IDisposable, Dispose has to be called explicit.
  /// </summary>
  public class EVRWindowlessRenderer : Renderer
  {
    #region const, delegates
    #endregion

    #region Logger
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EVRWindowlessRenderer));
    #endregion

    #region fields
    /// <summary>
    /// Null until Create borrows an entry and again after Dispose returns it to the factory.
    /// </summary>
    private EVRCacheEntry _evr;
    private DSVideoWindow _dsVideoWindow;
    /// <summary>
    /// Held here as well as in the EVR because Create applies it to each newly borrowed entry.
    /// </summary>
    private bool _keepAspectRatioProperty = true;
    /// <summary>
    /// Stays -1 until Create stores the caller's size; Configure replaces it with the EVR's
    /// reported size when both dimensions are positive.
    /// </summary>
    private int _nativeVideoWidth = -1;
    private int _nativeVideoHeight = -1;
    private RenderWindowViewModel _renderWindowViewModel;
    #endregion

    #region Properties

    public override RenderWindowType RenderWindowType
    {
      get
      {
        return RenderWindowType.Directshow;
      }
    }

    public override RendererType RendererType { get => RendererType.EVR_Windowless; protected set { } }

    public override bool KeepAspectRatio
    {
      get
      {
        return _keepAspectRatioProperty;
      }
      set
      {
        // Without an EVR the value is dropped, so setting it before Create leaves the default
        // true.
        if (_evr == null || Disposing)
        {
          return;
        }
        _evr.SetKeepAspectRatio(value);
        _keepAspectRatioProperty = value;
        UpdateImageVideoSize();
      }
    }

    public override long FramesRendered => _evr?.GetRenderedFrames() ?? 0;

    /// <summary>
    /// Gets or set the renderer filter
    /// </summary>
    public override IBaseFilter RendererFilter => _evr?.RendererFilter;

    #endregion
    #region ctor, dtor

    public EVRWindowlessRenderer(RenderWindowViewModel renderWindowViewModel) : base()
    {
      _renderWindowViewModel = renderWindowViewModel;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Create and configure new EVR renderer
    /// </summary>
    /// <param name="graph">Active fiter graph</param>
    /// <param name="videoWith">Width of the video in pixels</param>
    /// <param name="videoHeight">Height of the video in pixels</param>
    /// <returns>True when successful</returns>
    public override bool Create(IFilterGraph2 graph, int videoWith, int videoHeight)
    {
      try
      {
        // If a later step fails, the entry stays in _evr until Dispose hands it back.
        _evr = EVRFactory.GetInstance().GetItem();

        if (_evr == null)
        {
          Log.Info("Create", "EVRFactory can't create EVRItem.");
          return false;
        }

        _dsVideoWindow = _renderWindowViewModel.CreateDsVideoWindow(this);

        if (_dsVideoWindow == null)
        {
          Log.Info("Create", "RenderviewModel can't create DSVideoWindow");
          return false;
        }

        var width = -1;
        var height = -1;

        // Fills width and height, which become the first destination rectangle below.
        if (!_renderWindowViewModel.TryGetValidWindowSize(_dsVideoWindow, ref width, ref height))
        {
          // A hidden grid only changes the log message; both paths return false.
          if (_renderWindowViewModel.GridObjectHidden)
          {
            Log.Info("Create", "Skip Create. Window is hidden");
            return false;
          }

          Log.Info("Create", "Can't get valid WindowSize");
          return false;
        }

        if (!_evr.SetVideoWindow(_dsVideoWindow.GetHandle()))
        {
          Log.Info("Create", "SetVideoWindow failed");
          return false;
        }

        // Only a negative HRESULT counts as failure, so success codes such as S_FALSE pass.
        int hr = graph.AddFilter(_evr.RendererFilter, "EVR_Windowsless");

        if (hr < 0)
        {
          DSHelper.CheckForError(hr, "CreateEVR_Windowless, Error adding filter");
          return false;
        }

        _evr.Enable();
        _evr.SetKeepAspectRatio(_keepAspectRatioProperty);

        Rectangle dest = new Rectangle(0, 0, width, height);

        if (!_evr.UpdateVideoWindow(_dsVideoWindow.GetHandle(), dest))
        {
          Log.Info("Create", "UpdateVideoWindow Error");
          return false;
        }

        // Kept as a fallback in case Configure cannot read a positive native size.
        _nativeVideoWidth = videoWith;
        _nativeVideoHeight = videoHeight;

        return true;
      }
      catch (Exception ex)
      {
        Log.Info("CreateEVRRenderer", "Exception: " + ex);
      }

      return false;
    }

    /// <summary>
    /// Configure the renderer filter
    /// </summary>
    /// <param name="graph">Active fiter graph</param>
    /// <returns>True when successful</returns>
    public override bool Configure(IFilterGraph2 graph)
    {
      try
      {
        // Needs a successful Create; a null _evr throws here and is caught, returning false.
        MFSize nativeVideoSize = _evr.GetNativeVideoSize();

        if (nativeVideoSize.Width > 0 &&
            nativeVideoSize.Height > 0)
        {
          _nativeVideoWidth = nativeVideoSize.Width;
          _nativeVideoHeight = nativeVideoSize.Height;
        }

        UpdateImageVideoSize();

        (graph as IMediaFilter)?.SetSyncSource(null);
        // Passing null on both the graph and the renderer removes the reference clock, so samples
        // are shown as they arrive instead of being scheduled.
        _evr.RendererFilter.SetSyncSource(null);
        return true;
      }
      catch (Exception ex)
      {
        Log.Info("ConfigureEVRRenderer", "Exception: " + ex);
      }

      return false;
    }

    public override bool CanZoom()
    {
      return true;
    }

    public override bool SetZoom(System.Windows.Rect? srcRect, System.Windows.Rect? dstRect)
    {
      if (_evr == null || Disposing)
      {
        // With no EVR there is nothing to zoom, and this is reported as success.
        return true;
      }

      return _evr.SetZoom(srcRect, dstRect);
    }

    private void UpdateImageVideoSize()
    {
      try
      {
        if (Disposing)
        {
          return;
        }

        var oldWidthVideo = VideoWidth;
        var oldHeightVideo = VideoHeight;

        // Height over width, e.g. 1920x1080 gives 0.5625; with both sizes still -1 the ratio is
        // 1.0.
        var nativeAspectRatio = _nativeVideoHeight / (_nativeVideoWidth * 1.0);

        if (!KeepAspectRatio)
        {
          VideoWidth = _dsVideoWindow.GetWidth();
          VideoHeight = _dsVideoWindow.GetHeight();
        }
        else
        {
          // Fits to the window width first; for an 800x400 window and ratio 0.5625 the height
          // would be 450, too tall, so height becomes 400 and width (int)(400/0.5625) = 711.
          var width = _dsVideoWindow.GetWidth();
          var height = (int)(_dsVideoWindow.GetWidth() * nativeAspectRatio);

          if (height > _dsVideoWindow.GetHeight())
          {
            height = _dsVideoWindow.GetHeight();
            width = (int)(_dsVideoWindow.GetHeight() / nativeAspectRatio);
          }

          VideoWidth = width;
          VideoHeight = height;
        }

        // The event fires only when the size actually changed.
        if (oldWidthVideo != VideoWidth || oldHeightVideo != VideoHeight)
        {
          VideoImageSizeChanged?.Invoke(VideoWidth, VideoHeight);
        }
      }
      catch (Exception ex)
      {
        Log.Info("UpdateImageVideoSize", "Exception: " + ex);
      }
    }

    /// <summary>
    /// Update the ref rectangle of the form
    /// </summary>
    /// <param name="handleWindow">Handle of the application window</param>
    /// <param name="rect">Window rectangle</param>
    /// <returns>True when successful</returns>
    public override bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
    {
      if (_evr == null || Disposing)
      {
        return false;
      }

      // An empty rectangle is treated as success without touching the EVR.
      if (rect.IsEmpty)
      {
        return true;
      }

      var rs = _evr.UpdateVideoWindow(handleWindow, rect);

      if (rs)
      {
        UpdateImageVideoSize();
      }

      return rs;
    }

    /// <summary>
    /// Repaint the output
    /// </summary>
    /// <param name="handleWindow">Handle of the application window</param>
    /// <param name="handleDc">Handle for the device context associated with the client area of the window</param>
    /// <returns>True when successful</returns>
    public override bool RepaintVideo(IntPtr handleWindow, IntPtr handleDc)
    {
      if (_evr == null || Disposing)
      {
        return false;
      }

      return _evr.RepaintVideo(handleWindow, handleDc);
    }

    /// <summary>
    /// Remove the renderer filter from the graph
    /// </summary>
    /// <param name="graph">Active fiter graph</param>
    /// <returns>True when successful</returns>
    public override bool RemoveFilter(IFilterGraph2 graph)
    {
      // The renderer's first input pin is disconnected before the filter is removed.
      IPin pPinOut = DsFindPin.ByDirection(_evr.RendererFilter, PinDirection.Input, 0);

      try
      {
        // Any nonzero HRESULT counts as failure here, including S_FALSE.
        int hr = graph.Disconnect(pPinOut);

        if (hr != 0)
        {
          Log.Info("RemoveFilter", "Disconnect failed");
          DSHelper.CheckForError(hr, "Error Disconnect Filters: ");
          return false;
        }
      }
      catch (Exception ex)
      {
        // After an exception the method still goes on to remove the filter.
        Log.Error("ConnectFilters", "Error Disconnect." + ex);
      }
      finally
      {
        if (pPinOut != null)
        {
          // The pin's runtime wrapper is released whether or not the disconnect succeeded.
          Marshal.FinalReleaseComObject(pPinOut);
        }
      }

      int hr2 = graph.RemoveFilter(RendererFilter);

      if (hr2 < 0)
      {
        DSHelper.CheckForError(hr2, "RemoveFilter, Error Remove filter");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Free the renderer resources
    /// </summary>
    public override void Dispose()
    {
      try
      {
        // A second call only logs and returns.
        if (Disposed)
        {
          Log.Info("Dispose", "Already disposed");
          return;
        }

        // Set before _evr is cleared so the guarded members stop using it from this point on.
        Disposing = true;

        if (_evr != null)
        {
          _evr.Disable();
          EVRFactory.GetInstance().PutBackItem(_evr);
          _evr = null;
        }

        Disposed = true;
      }
      catch (Exception ex)
      {
        Log.Info("Dispose", "Exception: " + ex);
      }
    }

    /// <summary>
    /// A paused graph triggers a repaint of every top-level application window.
    /// </summary>
    public override bool OnGraphPauseEvent()
    {
      RepaintTopLevelWindows();

      return true;
    }

    private void RepaintTopLevelWindows()
    {
      try
      {
        if (Application.Current == null ||
            Application.Current.Dispatcher == null)
        {
          return;
        }

        // Calls from other threads reschedule themselves on the dispatcher at ApplicationIdle and
        // return, so windows are enumerated only on the UI thread.
        if (!Application.Current.Dispatcher.CheckAccess())
        {
          Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
          {
            RepaintTopLevelWindows();
          }));

          return;
        }

        foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
        {
          var wih = new System.Windows.Interop.WindowInteropHelper(window);
          var windowHandle = wih.Handle;

          // Windows without a created handle are skipped; the rest are invalidated whole, with
          // background erase, at Render priority.
          if (windowHandle != IntPtr.Zero)
          {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
              Log.Debug("RepaintTopLevelWindows", "Handle Window: " + windowHandle.ToString());
              NativeMethods.InvalidateRect(windowHandle, IntPtr.Zero, true);
            }));
          }
        }
      }
      catch (Exception ex)
      {
        Log.Info("RepaintTopLevelWindows", "Exception: " + ex);
      }
    }

    #endregion
  }
}
