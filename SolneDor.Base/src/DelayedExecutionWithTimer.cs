/*
 * Builds a DelayedExecution from the action, delay and maximum delay, giving it its own timer
 * adapter and the system clock.
 */
using System;

namespace SolneDor.Base
{
  public class DelayedExecutionWithTimer : IDelayedExecution
  {
    private readonly DelayedExecution _delayedExecution;
    private readonly ThreadingTimerAdapter _timer;

    public DelayedExecutionWithTimer(Action action, long delay, long maximumDelay)
    {
      _timer = new ThreadingTimerAdapter();
      _delayedExecution = new DelayedExecution(action, delay, maximumDelay, _timer, new DefaultTimeService());
    }

    public void Dispose()
    {
      // Disposes the execution before the timer it was given.
      _delayedExecution.Dispose();
      _timer.Dispose();
    }


    public void RequestExecution()
    {
      _delayedExecution.RequestExecution();
    }
  }
}
