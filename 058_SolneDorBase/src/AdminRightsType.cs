namespace SolneDor.Base
{
	/// <summary>
	/// All available permissions that can be combined into multiple permissions.
	/// CAUTION: This list must be updates if new configuration tabs are added to the GUI.
	/// Otherwise the management of tabs is incomplete or even wrong.
	/// </summary>
	public enum AdminRightsType
	{
		NONE,
		BRANCH,
		CAMERAS,
		OTHER_HARDWARE,
		EVENT_INTERFACES,
		USERS,
		TIME_MANAGEMENT,
		COMPANY_CALENDAR,
		ALARMS,
		LAYERS,
		MAPS,
		BUTTONS,
		PATROLS,
		SEQUENCES,
		VIDEO_WALLS,
		LPR,
		SERVER,
		SYSTEM,
		WEBSITES,
	};
}
