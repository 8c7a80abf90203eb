using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Runs an action once requests have calmed down: <c>delay</c> ms after the latest request,
    /// but no later than <c>maximumDelay</c> ms after the first request not yet served (a negative
    /// maximum means no limit). Requests made while the action runs cause one more run afterwards.
    /// </summary>
    public class DelayedExecution : IDelayedExecution
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DelayedExecution));

        private readonly object _lock = new object();
        private readonly Action _action;
        private readonly long _delay;
        private readonly long _maximumDelay;
        private readonly ITimer _timer;
        private readonly ITimeService _timeService;

        private DateTime? _firstRequest;
        private bool _executing;
        private bool _requestPostponed;
        private bool _disposed;

        public DelayedExecution(Action action, long delay, long maximumDelay, ITimer timer, ITimeService timeService)
        {
            _action = action;
            _delay = delay;
            _maximumDelay = maximumDelay;
            _timer = timer;
            _timeService = timeService;
            _timer.Callback = OnTimerElapsed;
        }

        public void RequestExecution()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                if (_executing)
                {
                    _requestPostponed = true;
                    return;
                }

                DateTime now = _timeService.Now;
                if (_firstRequest == null)
                {
                    _firstRequest = now;
                }

                long due = _delay;
                if (_maximumDelay >= 0)
                {
                    long untilMaximum = (long)(_firstRequest.Value.AddMilliseconds(_maximumDelay) - now).TotalMilliseconds;
                    due = Math.Max(0, Math.Min(due, untilMaximum));
                }
                _timer.Stop();
                _timer.Start(TimeSpan.FromMilliseconds(due));
            }
        }

        private void OnTimerElapsed()
        {
            lock (_lock)
            {
                if (_disposed || _executing)
                {
                    return;
                }
                _executing = true;
                _firstRequest = null;
            }

            try
            {
                _action?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Error(nameof(OnTimerElapsed), "Delayed action failed: " + ex);
            }

            bool repeat;
            lock (_lock)
            {
                _executing = false;
                repeat = _requestPostponed;
                _requestPostponed = false;
            }
            if (repeat)
            {
                RequestExecution();
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                _timer.Stop();
            }
        }
    }
}
