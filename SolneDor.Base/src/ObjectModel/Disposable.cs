using System;
using System.Threading;

namespace SolneDor.Base.ObjectModel
{
	/// <summary>
	/// General Purpose Dispose implementation.
	/// </summary>
	/// <remarks>
	/// Inherit from Disposable and implement Dispose(bool) to get
	///	a basic Dispose implementation with access to the DisposingState.
	/// </remarks>
	public abstract class Disposable : IDisposableState
	{
		/// <summary>
		/// Holds a DisposingState value as an int so Interlocked can change it.
		/// </summary>
		int _disposingState;

		public DisposingState DisposingState
		{
			get { return (DisposingState) _disposingState; }
		}

		public bool IsDisposed
		{
			get { return (_disposingState == (int) DisposingState.Disposed); }
		}

		protected Disposable()
		{
		}

		~Disposable()
		{
			InternalDispose(false);
		}

		#region IDisposable Members

		public void Dispose()
		{
			InternalDispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		protected abstract void Dispose(bool disposing);

		protected void ThrowIfDisposed()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		void InternalDispose(bool disposing)
		{
			// Only the first caller moves the state from NotDisposed to Disposing, so
			// Dispose(bool) runs at most once, even with Dispose and the finalizer racing.
			if (Interlocked.CompareExchange(ref _disposingState, (int) DisposingState.Disposing, (int) DisposingState.NotDisposed) ==
			    (int) DisposingState.NotDisposed)
			{
				Dispose(disposing);

				// Set only after Dispose(bool) returns; if it throws, the state stays at
				// Disposing.
				Interlocked.Exchange(ref _disposingState, (int) DisposingState.Disposed);
			}
		}
	}
}
