using System;
using System.Windows.Threading;

namespace SolneDor.Base
{
  /// <summary>
  /// Dispatcher wrapper over the WPF dispatcher of the thread that creates it (the UI thread when
  /// DelegateUtils.SetDispatcherThread is called there).
  /// </summary>
  public class DefaultDispatcherWrapper : IDispatcherWrapper
  {
    private readonly Dispatcher _dispatcher;

    public DefaultDispatcherWrapper() : this(Dispatcher.CurrentDispatcher)
    {
    }

    public DefaultDispatcherWrapper(Dispatcher dispatcher)
    {
      _dispatcher = dispatcher;
    }

    public bool CheckAccess()
    {
      return _dispatcher.CheckAccess();
    }

    public object Invoke(Delegate method, params object[] args)
    {
      return _dispatcher.Invoke(method, args);
    }

    public void Invoke(Action method)
    {
      _dispatcher.Invoke(method);
    }

    public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
    {
      return _dispatcher.BeginInvoke(method, args);
    }

    public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority, params object[] args)
    {
      return _dispatcher.BeginInvoke(method, priority, args);
    }

    public DispatcherOperation<TResult> InvokeAsync<TResult>(Func<TResult> callback, DispatcherPriority priority = DispatcherPriority.Normal)
    {
      return _dispatcher.InvokeAsync(callback, priority);
    }
  }
}
