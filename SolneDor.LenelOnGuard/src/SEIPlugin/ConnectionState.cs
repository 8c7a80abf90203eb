namespace SolneDor.LenelOnGuard.SEIPlugin
{
 
	/// <summary>
	/// Defines the connection state of the SEI plugin.
	/// </summary>

	public enum ConnectionState
	{
		/// <summary>
		/// This plugin is connected.
		/// Notifications can be received and Commands can successfully be performed.
		/// </summary>
       	Connected = 0,
		/// <summary>
		/// Not authorized by API - check permissions
		/// </summary>
		NotAuthorized = 1,

		/// <summary>
		/// Unsubscribed State
		/// </summary>

		Unsubscribed = 2,

	
	/// <summary>
	/// This plugin is no longer connected.
	/// </summary>
	Disconnected =3 }
}
