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
		FAILOVER_STATE_CHANGED,
		// Names that callers use beside the ones above: another spelling points at that member (the alarm list's Diconnected
		// at the Disconnected that a removed installation reports, the generic DVR plug-in's NetworkConnection at the
		// Connected that its SRPC dispatcher reports for an accepted connection, the client's CONNECTED_ONLINE at the CONNECTED
		// that an installation reports when it is logged in or connected again, the NetworkDisconnected that the generic DVR
		// plug-in and the camera engine wait for at the Closed that an SRPC connection reports when it ends, the PTZ manager's
		// NotConnected at the DISCONNECTED of a removed installation, the licence notification's OpenSuccess at the CONNECTED
		// of an added one, the import-export agent's ConnectionClosedByPeer and NetworkConnectionDown at the Lost that an SRPC
		// connection reports when its server ends it); an SRPC connection's Interrupted (it lost its server and tries again)
		// is the INSTALLATION_DISCONNECTED and its Reconnecting (it got its server back) the INSTALLATION_RECONNECTED that a
		// module's runtime waits for, and the Reconnected that the lists and the licence notification wait for is that one
		// too; the lists' InstallationAdded is the CONNECTED of an added installation, as the entity trees read it. The
		// others take values that no member had.
		Aborted = 11,
		Authorized = 12,
		BackedUp = 13,
		BadRequest = 14,
		CleaningUp = 15,
		Closed = 16,
		CommunicationBroken = 17,
		CONNECTED = 18,
		Connected = CONNECTED,
		CONNECTED_OFFLINE = 19,
		CONNECTED_ONLINE = CONNECTED,
		Connecting = 21,
		ConnectingFailed = 22,
		ConnectionClosed = 23,
		ConnectionClosedByPeer = Lost,
		ConnectionEstablished = 25,
		ConnectionEstablishedToAllServers = 26,
		ConnectionFailed = 27,
		ConnectionLost = 28,
		ConnectionStateNetworkDisconnected = NETWORK_DISCONNECTED,
		ConnectionStateOpen = 29,
		DataConnected = 30,
		DataConnectError = 31,
		DataReConnected = 32,
		Diconnected = DISCONNECTED,
		DISCONNECTED = 34,
		Disconnected = DISCONNECTED,
		DISCONNECTED_WITHOUT_ADAPTER = 35,
		DISCONNECTED_WITHOUT_ML = 36,
		Disconnecting = 37,
		Error = 38,
		Failed = 39,
		Halted = 40,
		Initialized = 41,
		Initializing = 42,
		InstallationAdded = CONNECTED,
		InstallationRemoved = INSTALLATION_REMOVED,
		Interrupted = INSTALLATION_DISCONNECTED,
		InterruptedAuthorized = 44,
		InterruptedNotAuthorized = 45,
		ListenModeBroken = 46,
		Login = 47,
		Lost = 48,
		NetworkConnection = CONNECTED,
		NetworkConnectionDown = Lost,
		NetworkDisconnected = Closed,
		NotAuthorized = 51,
		NotConnected = DISCONNECTED,
		NotReady = 53,
		Opened = 54,
		OpenSuccess = CONNECTED,
		ReadTimeoutMethodSend = 56,
		Ready = 57,
		Reconnected = INSTALLATION_RECONNECTED,
		Reconnecting = INSTALLATION_RECONNECTED,
		ReconnectingToAllServers = 60,
		Removed = 61,
		ShutDown = 62,
		Shutdown = ShutDown,
		Synced = 63,
		Syncing = 64,
		UnknownError = 65,
		WaitingForFirstConnection = 66,
	}
}
