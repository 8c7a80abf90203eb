using System.Collections.Generic;

namespace SolneDor.Base
{
	public static class DelayedExecutionManager
	{
		private static object HandlerLock = new object ();
		/// <summary>
		/// Keys are matched with their own Equals and GetHashCode, so two distinct objects with
		/// equal values share one runner.
		/// </summary>
		private static Dictionary<object, DelayedExcecution> Handlers = new Dictionary<object, DelayedExcecution> ();

		/// <summary>
		/// A manager for DelayedExecutionHandlers. This is a replacement for a class that
		/// previously was derived from DelayedExecutionHandler by only overwriting the Execute
		/// method. To avoid writing a lot of new classes to just overwrite a single method
		/// the Manager holds a Dictionary of DelayedExecutionHandler Objects hashed by
		/// whatever clients want to identify them. Clients no longer create a new
		/// DelayedExecutionHandler but instead create a new DelayedExecutionManager with an
		/// identifier and their Execute method. 
		/// </summary>
		/// <param name="identifier">Identifies the Handler via its Hashcode</param>
		/// <param name="action">The method of the caller that should be executed</param>
		/// <param name="minimunDelay">Minimum Delay before and between executions</param>
		/// <param name="maximumDelay">Maximum Delay between executions</param>
		public static void Create ( object identifier, System.Action action, int minimunDelay, int maximumDelay )
		{
			lock ( HandlerLock )
			{
				// Replacing a key disposes the old runner first, so its timer cannot fire after
				// the new one is registered.
				DisposeHandler ( identifier );
				DelayedExcecution newHandler = new DelayedExcecution ( action, minimunDelay, maximumDelay );
				Handlers[identifier] = newHandler;
			}
		}

		/// <summary>
		/// Stops and disposes the DelayedExecutionHandler that is associated with the
		/// identifier
		/// </summary>
		/// <param name="identifier">Identifies a DelayedExecutionHandler</param>
		public static void DisposeHandler ( object identifier )
		{
			lock ( HandlerLock )
			{
				if ( Handlers.ContainsKey ( identifier ) )
				{
					Handlers[identifier].Dispose ();
					Handlers.Remove ( identifier );
				}
			}
		}

		/// <summary>
		///   Disposes all DelayedExecutionHandlers that were spawned by this or other clients
		///   This is a work around until the singleton is replaced with an object that will die with its client
		/// </summary>
		public static void DisposeAllHandlers ()
		{
			lock ( HandlerLock )
			{
				// The keys are copied because DisposeHandler removes entries, which would
				// invalidate enumeration of the live dictionary; the nested lock is reentrant on
				// the same thread.
				foreach ( object identifier in new List<object> ( Handlers.Keys ) )
				{
					DisposeHandler ( identifier );
				}
			}
		}

		/// <summary>
		/// Requests Execution of the Handler identified by identifier
		/// Clients can call this as frequently as they want the Handlers Execute function to
		/// be executed, the handler will handle the delay
		/// </summary>
		/// <param name="identifier"></param>
		public static void RequestExecution ( object identifier )
		{
			// The lock is held while the runner is rescheduled so a concurrent Create or
			// DisposeHandler cannot dispose it mid-call.
			lock ( HandlerLock )
			{
				DelayedExcecution handler;
				// Requests for keys without a registered runner are silently ignored.
				if ( Handlers.TryGetValue ( identifier, out handler ) )
				{
					handler.RequestExecution ();
				}
			}
		}


	}
}
