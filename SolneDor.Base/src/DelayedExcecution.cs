using System;
using System.Threading;

namespace SolneDor.Base
{
	/// <summary>
	/// DelayedExcecution itself does not have a worker thread.
	/// It uses a callback timer to invoke the given Action upon
	/// request at best possible performance timing.
	/// "Busy" and Timer guards prevent the invokation of
	/// multiple executions of the given Action at the same time.
	/// 
	/// See this page for general thread pool / callback timer info
	/// http://msdn.microsoft.com/en-us/library/3dasc8as(VS.80).aspx
	/// </summary>
	public class DelayedExcecution : IDisposable
	{
		#region private fields

		private static readonly ILogger Log = LoggerFactory.GetLogger ( System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType );

		private readonly Action _action;
		private readonly long _delay;
		private readonly long _maximumDelay;
		private Timer _timer;
		private readonly object _timerLock = new object ();

		/// <summary>
		/// Time of first request for execution (ticks = int64 = long)
		/// </summary>
		private long _firstRequestForExecution;

		private bool _actionIsExecuted;
		private bool _requestPostponed;
		private bool _isDisposed;
		private bool _timerRunning;

		#endregion private fields

		#region ctor

		public DelayedExcecution ( Action action, long delay, long maximumDelay )
		{
			_action = action;
			_delay = delay;
			_maximumDelay = maximumDelay;
			// The timer is created unarmed and only starts when a request sets its due time.
			_timer = new Timer ( OnTimerElapsed );
		}

		#endregion ctor

		#region public functions

		public void RequestExecution ()
		{
			if ( _isDisposed ) return;

			// If action is busy, postpone the execution via flag.
			// If action is executed while busy flag is still set,
			// the execution will happen again directly after timer 
			// callback has finished.

			if ( _actionIsExecuted )
			{
				_requestPostponed = true;
			}
			else
			{
				long newDueTime = CalculateTimerInterval ();
				// A zero or negative due time only restarts the timer when none is pending, so
				// repeated requests during the quiet period push the run back while a pending -1
				// is left alone.
				if ( newDueTime > 0 || !_timerRunning )
				{
					lock ( _timerLock )
					{
						if ( _isDisposed || _timer == null ) return;
						_timerRunning = true;
						// Period -1 makes the timer one-shot; it fires once per scheduled due time and
						// must be rearmed by the next request.
						_timer.Change ( newDueTime, -1 );
					}
				}
			}
		}

		#endregion public functions

		#region private functions

		/// <param name = "state">Type.</param>
		private void OnTimerElapsed ( object state )
		{
			if ( _isDisposed ) return;

			// While this flag is set, RequestExecution only records a postponed request instead of
			// rearming the timer, so the action never overlaps itself.
			_actionIsExecuted = true;

			try
			{
				// check on null is prolly not neccessary, but just to be on the save side...
				if ( _action != null )
					_action ();
			}
			catch ( Exception e )
			{
				if ( _action == null )
				{
					Log.Info ( "OnTimerElapsed", String.Format ( "Exception executing null action: {0}", e.Message ) );
				}
				else
				{
					Log.Info ( "OnTimerElapsed", String.Format ( "Exception executing {0}.{1}: {2}", _action.Target, _action.Method, e.Message ) );
				}
			}
			finally
			{
				_actionIsExecuted = false;
				// Resetting the first-request time to zero lets the next request start a fresh
				// maximum-delay window.
				SetLastExecution ( 0 );
				_timerRunning = false;
			}

			// A request made during the run is replayed once after the flags are cleared, so
			// several requests during one run collapse into a single rerun.
			if ( _requestPostponed )
			{
				_requestPostponed = false;
				RequestExecution ();
			}
		}

		private void SetLastExecution ( long ticks )
		{
			_firstRequestForExecution = ticks;
		}

		private long CalculateTimerInterval ()
		{
			long now = TimeConversion.DateTimeToLong ( DateTime.Now );

			// Only the first request after a run records its time; later requests keep it so the
			// maximum delay is measured from there.
			if ( _firstRequestForExecution <= 0 )
			{
				SetLastExecution ( now );
			}

			return CalculateTimerInterval ( now, _firstRequestForExecution, _delay, _maximumDelay );
		}

		/// <summary>
		/// Client code has to ensure that all timestamps are in same units.
		/// Precision is not critical, it will be sufficient if values are specified in seconds or even minutes.
		/// You specify the min and max delay for one single execution of the managed action.
		/// firstmodification = time of first modification request
		/// lastaction = time of last requested action
		/// so 
		/// minDelay = must be greater than zero (makes no sense allowing 0)
		/// maxDelay &gt; minDelay
		/// lastExecute &lt; now
		/// </summary>
		/// <param name = "now"></param>
		/// <param name = "lastExecute"></param>
		/// <param name = "min"></param>
		/// <param name = "max"></param>
		/// <returns></returns>
		protected long CalculateTimerInterval ( long now, long lastExecute, long min, long max )
		{
			long tick;
			long next = now + min;
			long maxNext = lastExecute + max;

			// If maxDelay is less than zero, no maximum delay is considered,
			// so a postponed action could defer endlessly if called frequently.
			if ( max < 0 )
			{
				maxNext = next;
			}

			// Example: now 100, first request 40, min 5, max 50 gives next 105 and maxNext 90, so
			// tick is -10 and is raised to the delay of 5.
			if ( next > maxNext )
			{
				tick = maxNext - now;
			}
			else
			{
				tick = next - now;
			}

			// ensure the interval is never shorter than the configured delay
			if ( tick < _delay )
				tick = _delay;

			// Filter out most events when periodical modification has been in progress for too long.
			// Bear in mind that delayed events are periodical via (minDelay, maxDelay) in themselves,
			// therefore, eventLoop will be entered, but events will be filtered.
			if ( max >= 0 && lastExecute > 0 && now - lastExecute > max )
				return -1;

			return tick;
		}

		#endregion private functions

		#region IDisposable Members

		public void Dispose ()
		{
			lock ( _timerLock )
			{
				_isDisposed = true;

				if ( _timer != null )
				{
					// Setting the due time to zero before disposing releases the timer; the disposed
					// flag makes any callback already queued return early.
					_timer.Change ( 0, 0 );
					_timer.Dispose ();
					_timer = null;
				}
			}
		}

		#endregion IDisposable Members
	}
}
