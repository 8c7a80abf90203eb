/*
 * A view model for a toast popup that holds fly-in coordinates, caption texts, an optional custom
 * button, command and control, and a bindable list of snooze choices. Init must run before the
 * view binds CloseCommand, because until then the command is null and the snooze list is empty.
 * Open registers the toast with ToastMessageManager and then calls OpenViewCallback. Close moves
 * itself onto the UI thread, calls CloseViewCallback and then removes the toast from the manager.
 * A callback that throws is logged and swallowed, so the removal in Close still happens.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
  public class ToastMessageViewModel : ViewModels.WindowPositioningViewModel, IDisposable
  {
    private double _flyInFromTop;
    private double _flyInToTop;
    private double _flyInFromLeft;
    private double _flyInToLeft;

    /// <summary>
    /// Gap kept between the toast and the edge of the visible area, in the same units as
    /// WindowHeight and WindowWidth.
    /// </summary>
    protected readonly double AnimationOffset = 5;

    private string _caption = "";
    private string _customButtonCaption = "";

    /// <summary>
    /// The (label, minutes) pair selected by InitSnoozeTimesBinding; the same instance is the last
    /// list entry, so the selection matches an item in the list.
    /// </summary>
    protected Tuple<string, int> DefaultSnoozeTime;
    /// <summary>
    /// Kept equal to Item2 of SelectedSnoozeTime by that property's setter.
    /// </summary>
    protected int TimeToSnooze;

    protected DateTime LastOccurence;
    protected bool IsOpen;

    public Action CloseViewCallback;
    public Action OpenViewCallback;

    #region Properties

    public double FlyInFromTop
    {
      get { return _flyInFromTop; }
      set
      {
        Set(ref _flyInFromTop, value, false, nameof(FlyInFromTop));
      }
    }

    public double FlyInToTop
    {
      get { return _flyInToTop; }
      set
      {
        Set(ref _flyInToTop, value, false, nameof(FlyInToTop));
      }
    }

    public double FlyInFromLeft
    {
      get { return _flyInFromLeft; }
      set
      {
        Set(ref _flyInFromLeft, value, false, nameof(FlyInFromLeft));
      }
    }

    public double FlyInToLeft
    {
      get { return _flyInToLeft; }
      set
      {
        Set(ref _flyInToLeft, value, false, nameof(FlyInToLeft));
      }
    }

    public string Caption
    {
      get { return _caption; }
      set
      {
        Set(ref _caption, value, false, nameof(Caption));
      }
    }

    public string CustomButtonCaption
    {
      get { return _customButtonCaption; }
      set
      {
        Set(ref _customButtonCaption, value, false, nameof(CustomButtonCaption));
      }
    }

    public ICommand CustomCommand { get; set; }

    public ObservableCollection<Tuple<string, int>> SnoozeTimesBinding { get; set; }

    private Tuple<string, int> _selectedSnoozeTime;

    public Tuple<string, int> SelectedSnoozeTime
    {
      get { return _selectedSnoozeTime; }
      set
      {
        // Set returns true only when the value changed, so TimeToSnooze is copied only for a new
        // selection.
        if (Set(ref _selectedSnoozeTime, value, false, nameof(SelectedSnoozeTime)))
        {
          TimeToSnooze = value.Item2;
        }
      }
    }

    private bool _showSnoozeTimeOptions;

    public bool ShowSnoozeTimeOptions
    {
      get { return _showSnoozeTimeOptions; }
      set
      {
        Set(ref _showSnoozeTimeOptions, value, false, nameof(ShowSnoozeTimeOptions));
      }
    }

    private UIElement _customControl;

    public UIElement CustomControl
    {
      get { return _customControl; }
      set
      {
        Set(ref _customControl, value, false, nameof(CustomControl));
      }
    }

    #endregion

    public ICommand CloseCommand { get; protected set; }

    #region ctor

    /// <summary>
    /// Both constructors give the window a fixed 240 by 330 size and an empty snooze list; the
    /// other one also stores the view callbacks.
    /// </summary>
    public ToastMessageViewModel()
    {
      WindowHeight = 240;
      WindowWidth = 330; ;
      SnoozeTimesBinding = new ObservableCollection<Tuple<string, int>>();
    }

    public ToastMessageViewModel(Action openViewCallback, Action closeViewCallback)
    {
      WindowHeight = 240;
      WindowWidth = 330; ;
      SnoozeTimesBinding = new ObservableCollection<Tuple<string, int>>();
      OpenViewCallback = openViewCallback;
      CloseViewCallback = closeViewCallback;
    }

    #endregion

    /// <summary>
    /// Each call appends the snooze entries again, because InitSnoozeTimesBinding adds to the
    /// collection without clearing it.
    /// </summary>
    public virtual Error Init()
    {
      InitCommands();
      InitSnoozeTimesBinding();
      return Error.OK;
    }

    public virtual void Dispose() { }

    #region Helper

    protected virtual void InitSnoozeTimesBinding()
    {
      // The entries carry the minute values -1, 60, 30, 10, 5 and 0 in that order, and the 0 entry
      // is the default.
      DefaultSnoozeTime = new Tuple<string, int>(Resource1.Lpr_MasterDataEditor_Button_Never, 0);
      SnoozeTimesBinding.Add(new Tuple<string, int>(Resource1.TimeRange_Always, -1));
      SnoozeTimesBinding.Add(new Tuple<string, int>(Resource1.CameraGridObjectView_60_Minutes, 60));
      SnoozeTimesBinding.Add(new Tuple<string, int>(Resource1.CameraGridObjectView_30_Minutes, 30));
      SnoozeTimesBinding.Add(new Tuple<string, int>(Resource1.CameraGridObjectView_10_Minutes, 10));
      SnoozeTimesBinding.Add(new Tuple<string, int>(Resource1.CameraGridObjectView_5_Minutes, 5));
      SnoozeTimesBinding.Add(DefaultSnoozeTime);
      SelectedSnoozeTime = DefaultSnoozeTime;
    }

    private void InitCommands()
    {
      CloseCommand = new RelayCommand(arg => CloseCommandHandler());
    }

    private void CloseCommandHandler()
    {
      Close();
    }

    #endregion

    #region Window Behavior

    /// <summary>
    /// Opens ToastMessage 
    /// </summary>
    protected virtual void Open()
    {
      // The toast is registered before the callback runs, so a throwing OpenViewCallback still
      // leaves it in the manager.
      ToastMessageManager.Instance.AddToastMessage(this);

      // Call OpenViewCallback            
      if (OpenViewCallback != null)
      {
        try
        {
          OpenViewCallback();
        }
        catch (Exception exception)
        {
          Log.Info(nameof(Open), "Exception in OpenViewCallback: " + exception.GetType().Name + ", " + exception.Message);
        }
      }
    }

    /// <summary>
    /// Closes ToastMessage and reorders remaining ToastMessages.
    /// </summary>
    protected virtual void Close()
    {
      // Close may be called from any thread; off the UI thread it re-dispatches itself through
      // DelegateUtils and returns.
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(new Action(Close));
        return;
      }

      if (CloseViewCallback != null)
      {
        try
        {
          CloseViewCallback();
        }
        catch (Exception exception)
        {
          Log.Info(nameof(Close), "Exception in CloseViewCallback: " + exception.GetType().Name + ", " + exception.Message);
        }
      }

      ToastMessageManager.Instance.RemoveToastMessage(this);
    }

    public virtual void UpdateAnimationAttributes(Rect boundsOfVisibleArea)
    {
      // Example: with a bottom of 1000, a right of 1900, a height of 240, a width of 330 and an
      // offset of 5, FlyInFromTop is 1245, FlyInToTop is 755 and WindowPositionLeft is 1565.
      // FlyInFromLeft and FlyInToLeft are not set here.
      FlyInFromTop = boundsOfVisibleArea.Bottom + WindowHeight + AnimationOffset;
      FlyInToTop = boundsOfVisibleArea.Bottom - WindowHeight - AnimationOffset;
      WindowPositionLeft = boundsOfVisibleArea.Right - WindowWidth - AnimationOffset;
    }

    #endregion

    protected static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
