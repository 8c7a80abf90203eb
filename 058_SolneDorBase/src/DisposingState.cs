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
	}
}
