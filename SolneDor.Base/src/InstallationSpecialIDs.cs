namespace SolneDor.Base
{
	/// <summary>
	/// Fixed ids within an installation. The server service owns the server-side analytics triggers;
	/// no file gives its number, so it takes one that no other fixed id here uses (the event
	/// manager is 4, the users 1001 and 1002).
	/// </summary>
	public enum InstallationSpecialIDs : long
	{
		ServerService = 2,
	}
}
