namespace SolneDor.Base
{
	public enum AudioMode
    {
		None,
		Mixed,
        Pure,
    }
}
