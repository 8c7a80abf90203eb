using SolneDor.Base.Configuration;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using SwfScreen = System.Windows.Forms.Screen;
using SwfGraphics = System.Drawing.Graphics;
using SwfForm = System.Windows.Forms.Form;
using SolneDor.Base;

namespace SolneDor.Controls
{
  public class ToastMessageManager : IDisposable
  {
    private static ILogger Log = LoggerFactory.GetLogger(typeof(ToastMessageManager));
    private static ToastMessageManager instance = null;
    private Rect _currentBounds;
    #region Constructor
    public static ToastMessageManager Instance
    {
      get
      {
        if (instance == null)
          instance = new ToastMessageManager();

        return instance;
      }
    }

    public List<ToastMessageViewModel> ToastMessages = new List<ToastMessageViewModel>();

    private ToastMessageManager()
    {
    }
    #endregion

    #region IDisposable Implementation
    public void Dispose()
    {
      instance = null;
    }
    #endregion

    #region Add Messages

    public void AddToastMessage(ToastMessageViewModel tm)
    {
      if (!ToastMessages.Contains(tm))
      {
        // because we are doing sliding of the windows based on bounds
        // we need to make sure we update these because users may have moved
        // the main app window.
        UpdateToastMessageBounds();

        ToastMessages.Add(tm);

        // this way we position everything correctly
        UpdatePositions();
      }
    }

    public void RemoveToastMessage(ToastMessageViewModel tm)
    {
      // The index is taken before removal so that only the items after the removed one are
      // shifted.
      int index = ToastMessages.FindIndex((item) => item == tm);
      if (index > -1)
      {
        ToastMessages.Remove(tm);
        RepositionItemsStartingFromIndex(index);
        UpdatePositions();
      }
    }

    private void UpdateToastMessageBounds()
    {
      try
      {

        // Embedded mode leaves the current bounds unchanged.
        if (ConfigurationManager.Conf.IsEmbedded)
          return;

        SwfScreen bounds = ApplicationViewModel.ViewModel.GetCurrentScreenOfMainWindow();
        if (bounds == null)
          bounds = SwfScreen.PrimaryScreen;

        var swfForm = new SwfForm();
        Rect screen;

        // Working-area pixels are scaled by 96/DPI into WPF device-independent units. For example,
        // at 144 DPI, 1920 px becomes 1280.
        var graphics = swfForm.CreateGraphics(); //Needed to get the Screen DPI

        if (ApplicationViewModel.ViewModel.MainWindow.WindowState == WindowState.Normal)
        {
          //in case the window is placed partially on both monitors take the size of the primary monitor
          if (ApplicationViewModel.ViewModel.MainWindow.Left + ApplicationViewModel.ViewModel.MainWindow.Width > (bounds.WorkingArea.X + bounds.WorkingArea.Width)
          || ApplicationViewModel.ViewModel.MainWindow.Top + ApplicationViewModel.ViewModel.MainWindow.Height > (bounds.WorkingArea.Y + bounds.WorkingArea.Height))
            screen = new Rect(new Point(bounds.WorkingArea.X * (96.0 / graphics.DpiX),
                                             (bounds.WorkingArea.Y * (96.0 / graphics.DpiY))),
                                           new Size(bounds.WorkingArea.Width * (96.0 / graphics.DpiX),
                                             (bounds.WorkingArea.Height * (96.0 / graphics.DpiY))));
          else
            screen = new Rect(new Point(ApplicationViewModel.ViewModel.MainWindow.Left,
                                        ApplicationViewModel.ViewModel.MainWindow.Top),
                              new Size(ApplicationViewModel.ViewModel.MainWindow.Width,
                                        ApplicationViewModel.ViewModel.MainWindow.Height));
        }
        else
        {
          // A maximized or minimized window uses the full screen bounds, which include the taskbar
          // area.
          screen = new Rect(new Point(bounds.Bounds.X * (96.0 / graphics.DpiY),
                                        (bounds.Bounds.Y * 96 / graphics.DpiX)),
                            new Size(bounds.Bounds.Width * 96 / graphics.DpiX,
                                        (bounds.Bounds.Height * 96 / graphics.DpiY)));
        }





        graphics.Dispose();
        swfForm.Dispose();

        Instance.UpdateAnimationBounds(screen);
      }
      catch (Exception ex)
      {
        Log.Info("UpdateToastMessageBounds", "Exception: " + ex);
      }
    }
    #endregion

    #region Helpers

    private void UpdatePositions()
    {
      // we need to ensure we layout these things vertically
      double yPos = 0;
      foreach (var item in ToastMessages)
      {
        // Each item gets the bounds shortened by the summed heights of the items before it, so for
        // example heights 80 and 60 reduce the third item's bounds by 140.
        var tmWindowBounds = _currentBounds;
        tmWindowBounds.Height -= yPos;

        item.UpdateAnimationAttributes(tmWindowBounds);
        yPos += item.WindowHeight;
      }
    }

    private void RepositionItemsStartingFromIndex(int index)
    {
      // for all the items up to the size of the ToastMessages store
      for (int i = index; i < ToastMessages.Count; i++)
      {
        ToastMessageViewModel tm = ToastMessages[i];
        // Later items move down by their own height, and then UpdatePositions recomputes their
        // targets.
        tm.WindowPositionTop += tm.WindowHeight;
      }
    }

    #endregion

    #region public

    public void UpdateAnimationBounds(Rect bounds)
    {
      _currentBounds = bounds;
      UpdatePositions();
    }
    #endregion
  }
}
