/*
 * One-shot ITimer over System.Threading.Timer. Each Start schedules a single callback on a
 * thread-pool thread after the interval, since a period of -1 disables repeats.
 */
using System;
using System.Threading;

namespace SolneDor.Base
{
	public class ThreadingTimerAdapter : ITimer, IDisposable
	{
		public Action Callback { get; set; }

		public bool IsRunning { get; private set; }

		private readonly Timer _timer;

		public ThreadingTimerAdapter()
		{
			_timer = new Timer(OnTimerElapsed);
		}

		private void OnTimerElapsed(object state)
		{
			// IsRunning is not reset here, so it stays true after the single tick until Stop.
			Callback?.Invoke();
		}

		public void Start(TimeSpan interval)
		{
			IsRunning = true;
			_timer.Change(interval, TimeSpan.FromMilliseconds(-1));
		}

		public void Stop()
		{
			IsRunning = false;
			try
			{
				_timer.Change(TimeSpan.FromMilliseconds(-1), TimeSpan.FromMilliseconds(-1));
			}
			catch (ObjectDisposedException)
			{
				// Silently ignore and just return, we are already disposed.
			}
		}

		public void Dispose()
		{
			Stop();
			_timer.Dispose();
		}
	}
}
