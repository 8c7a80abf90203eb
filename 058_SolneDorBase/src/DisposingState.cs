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
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		Disposed = DISPOSED,
		Disposing = DISPOSING,
		NotDisposed = 3,
	}
}
