/*
 * Exposes the static DelegateUtils wait-cursor state and its set and reset calls through the
 * instance interface, on top of the default dispatcher wrapper.
 */
using System.Windows.Threading;

namespace SolneDor.Base
{
  public class DefaultDelegateUtilsWrapper : DefaultDispatcherWrapper, IDelegateUtilsWrapper
  {
    public bool IsWaitCursor
    {
      get { return DelegateUtils.WaitCursor; }
    }

    public void SetWaitCursor()
    {
      DelegateUtils.SetWaitCursor();
    }

    public void ResetWaitCursor()
    {
      DelegateUtils.ResetWaitCursor();
    }
  }
}
