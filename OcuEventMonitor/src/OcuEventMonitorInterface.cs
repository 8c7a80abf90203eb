#pragma warning disable 1591, 1587, 1570

// For Ocularis version 3.4.1 (works 3.8)

namespace OcuEventMonitor
{
	/// <summary>
	/// Values follow the NVR driver states handled in the NvrWrapper_OnConnectionStatusChanged
	/// handler.
	/// </summary>
	public enum AdapterStatus
	{
		UNKNOWN,
		CONNECTED,
		DISCONNECTED,
		FAILED_TEMP,
		FAILED_PERM,
		IN_PROGRESS
	};

	public enum CameraStatus
	{
		UNKNOWN,
		ONLINE,
		OFFLINE,
		ENABLED,
		DISABLED,
		NOT_RESPONDING,
		RESPONDING,
		/// <summary>
		/// Fixed at 999 so the "not known" answer stays apart from the real states if more are
		/// added.
		/// </summary>
		NO_SUCH_CAMERA = 999,
	};

	public interface IOcuEvents
	{
		bool isConnected();
		bool Connect(string ipAddress, string userName, string password, string logDirectory, bool ignoreEvents);

		bool isOnline(); 
		string GetOcuVersion();
		bool HasEvent();
		OcuEvent GetNextEvent();
		
		CameraStatus GetCameraStatus(string cameraUuid);

		int GetNumPresets(string cameraUuid);
		string GetPresetName(string cameraUuid, int presetIndex);
		bool SelectPreset(string cameraUuid, int presetIndex);
	}

	/// <summary>
	/// Returned by value across COM; GetNextEvent hands back a default one when nothing is queued.
	/// </summary>
	public struct OcuEvent
	{
		public bool isAdapterNotCamera;		// true if adapter evnt, false if camera event
		public string deviceId;				// Camera ID where event occurred

		/// <summary>
		/// OcuEvents sets this false for both motion and status events.
		/// </summary>
		public bool isStatusNotEvent;		// false if status event, true if event
		public AdapterStatus adapterStatus;	// adapter status to report if isAdapter is true
		public CameraStatus cameraStatus;	// camera status to report if isAdapter is false

		public string alertId;				// builtin id is "_motion", else use user defined constants.
		public string alertName;			// event name to report in list
	}
}
