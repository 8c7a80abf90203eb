namespace SolneDor.Base
{
	/// <summary>
	/// Enumerates the application state for network and communication protocol state changed
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>
		/// Application has a network connection again
		/// </summary>
		NETWORK_CONNECTED,

		/// <summary>
		/// Application has no network connection anymore
		/// </summary>
		NETWORK_DISCONNECTED,

		/// <summary>
		/// Physical connection to the VMS lost, no communication possible, transitive state until failover 
		/// and/or recovery
		/// </summary>
		COMMUNICATION_PROTOCOL_DISCONNECTED,

		/// <summary>
		/// Failover failed (transitive state, service may tru to switch connection later)
		/// </summary>
		COMMUNICATION_PROTOCOL_RECONNECTION_FAILED,

		/// <summary>
		/// Failover succeeded, connection switched to other service
		/// </summary>
		COMMUNICATION_PROTOCOL_RECONNECTION_SUCCEEDED,

		/// <summary>
		/// origin service is recovered, will be used as new communcation protocol
		/// </summary>
		CORE_SERVICE_CHANGED,

		/// <summary>
		/// Physical connection to MIL lost, no communication possible, transitive state until recovery
		/// </summary>
		INSTALLATION_DISCONNECTED,

		/// <summary>
		/// MIL is available again
		/// </summary>
		INSTALLATION_RECONNECTED,

		/// <summary>
		/// A new installation was added by e.g. SRL notification
		/// </summary>
		INSTALLATION_ADDED,

		/// <summary>
		/// An installation was removed by e.g. SRL notification
		/// </summary>
		INSTALLATION_REMOVED,

		/// <summary>
		/// The failover state has changed
		/// </summary>
		FAILOVER_STATE_CHANGED
	}
}
