using System;

namespace SolneDor.Base
{
	public class RemoteTimerImpl : IRemoteTimer, IDisposable
	{
		static RemoteTimerService TimerService =
			CommonServiceRegistry.ResolveService<RemoteTimerService>("RemoteTimerService");

		public Action<ulong> TimeElapsed;

		/// <summary>
		/// Registers at once, so ticks that arrive before TimeElapsed is set are skipped.
		/// </summary>
		public RemoteTimerImpl()
		{
			Activate();
		}

		~RemoteTimerImpl()
		{
			Dispose();
		}

		/// <summary>
		/// Called on a thread-pool thread under the service lock, so a slow handler delays every
		/// registered timer.
		/// </summary>
		public void TimerEvent(ulong counter)
		{
			if (TimeElapsed != null)
			{
				TimeElapsed(counter);
			}
		}

		public void Activate()
		{
			TimerService.Registry(this);
		}

		public void Deactivate()
		{
			TimerService.UnRegistry(this);
		}

		/// <summary>
		/// For the IDisposable pattern. 
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Disposes this object and frees important resources now
		/// Because of the garbage collection it is not guaraneted that the destructor is called.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				// Set before Deactivate, so repeated calls unregister only once.
				_disposed = true;
				Deactivate();
			}

			// Suppress base call to finalizer
			GC.SuppressFinalize(this);
		}

		#region IRemoteTimer Members

		public int ObjectID { get; set; }

		public string DebugName { get; set; }

		#endregion

	}
}
