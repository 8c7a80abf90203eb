namespace SolneDor.Base
{
	/// <summary>
	/// Do not rename or set values explicit.
	/// </summary>
	public enum DisposingState
	{
		ALIVE,

		DISPOSING,

		DISPOSED,
		// Names that callers use beside the ones above: another spelling, or the not yet disposed state that Disposable starts
		// in, points at that member.
		Disposed = DISPOSED,
		Disposing = DISPOSING,
		NotDisposed = ALIVE,
	}
}
