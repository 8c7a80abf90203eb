using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SolneDor.Base;

namespace SolneDor.Controls
{
  /// <summary>
  /// View model for a small application OSD message window
  /// </summary>
  public class OSDWindowViewModel : DependencyObject, IDisposable
  {
    private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Created in the constructor and set to null by Dispose, so any later call to Show or Dispose
    /// on this instance throws.
    /// </summary>
    private OSDWindow OSDView;

    public static readonly DependencyProperty OSDWindowChildProperty =
        DependencyProperty.Register("OSDWindowChild", typeof(UserControl), typeof(OSDWindowViewModel), new UIPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the OSD window child. The child shall keep in mind that this OSD window virtual parent is used as datacontext
    /// </summary>
    /// <value>
    /// The OSD window child.
    /// </value>
    public UserControl OSDWindowChild
    {
      get
      {
        // Off the UI thread the read is marshalled with a blocking Dispatcher.Invoke that
        // re-enters this getter on the owning thread.
        if (!CheckAccess())
          return (UserControl)this.Dispatcher.Invoke(new Func<UserControl>(() => { return OSDWindowChild; }));
        else
          return (UserControl)GetValue(OSDWindowChildProperty);
      }
      set
      {
        // Off the UI thread the assignment is re-run through this setter on the dispatcher thread,
        // and the caller blocks until it completes.
        if (!CheckAccess())
          this.Dispatcher.Invoke(new Action(() =>
          {
            OSDWindowChild = value;
          }));
        else
          SetValue(OSDWindowChildProperty, value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OSDWindowViewModel"/> class.
    /// </summary>
    /// <param name="virtualParent">The virtual parent.</param>
    public OSDWindowViewModel(FrameworkElement virtualParent)
    {
      // The window takes this view model as its data context, so a child placed in OSDWindowChild
      // binds against it too.
      this.OSDView = new OSDWindow();
      this.OSDView.SetVirtualParent(virtualParent);
      this.OSDView.DataContext = this;
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or
    /// resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // The window is closed before its links are cleared, and only afterwards disposed and
      // released.
      this.OSDView.Close();
      // Only the child's data context is cleared here; the child itself stays assigned to
      // OSDWindowChild.
      if (OSDWindowChild != null)
        OSDWindowChild.DataContext = null;
      this.OSDView.SetVirtualParent(null);
      this.OSDView.DataContext = null;
      this.OSDView.Dispose();
      this.OSDView = null;
    }

    /// <summary>
    /// Shows this osd window
    /// </summary>
    public void Show()
    {
      this.OSDView.Update();
    }
  }
}
