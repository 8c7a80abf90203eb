/*
 * Wraps a System.Threading.Timer that is created disarmed. Start arms it with the stored due time
 * and period, and Stop disarms it.
 */
using System;
using System.Threading;

namespace SolneDor.Base
{
  public class DefaultTimerService : ITimerService
  {
    public event Action Elapsed;

    private readonly TimeSpan _dueTime;
    private readonly TimeSpan _period;
    private Timer _timer;

    public DefaultTimerService(TimeSpan dueTime, TimeSpan period, bool autoStart)
    {
      _timer = new Timer(Callback);
      _dueTime = dueTime;
      _period = period;
      if (autoStart)
        Start();
    }

    public void Dispose()
    {
      _timer.Dispose();
    }

    public void Start()
    {
      _timer.Change(_dueTime, _period);
    }

    public void Stop()
    {
      // -1 is Timeout.Infinite for both arguments, which disables the timer without disposing it.
      _timer.Change(-1, -1);
    }

    private void Callback(object state)
    {
      // Elapsed is raised on the timer's thread-pool thread; with no subscribers, the tick does
      // nothing.
      if (Elapsed != null)
        Elapsed();
    }
  }
}
