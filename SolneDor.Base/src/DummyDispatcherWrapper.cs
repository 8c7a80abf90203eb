/*
 * Runs every delegate synchronously on the calling thread, and CheckAccess always reports true.
 */
using System;
using System.Windows.Threading;

namespace SolneDor.Base
{
  public class DummyDispatcherWrapper : IDispatcherWrapper
  {
    public bool CheckAccess()
    {
      return true;
    }

    public object Invoke(Delegate method, params object[] args)
    {
      return method.DynamicInvoke(args);
    }

    public void Invoke(Action method)
    {
      method.Invoke();
    }

    public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
    {
      // Runs immediately and returns null rather than an operation, so callers must not use the
      // result.
      method.DynamicInvoke(args);
      return null;
    }

    public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority, params object[] args)
    {
      // The priority is ignored.
      return this.BeginInvoke(method, args);
    }

    public DispatcherOperation<TResult> InvokeAsync<TResult>(Func<TResult> callback, DispatcherPriority priority = DispatcherPriority.Normal)
    {
      // Returns null without ever running the callback.
      return null;
    }
  }
}
