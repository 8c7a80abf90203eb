namespace SolneDor.Base
{
	/// <summary>
	/// All possible category tabs in configuration mode
	/// </summary>
	public enum ConfigModeCategories
	{
		NONE = 0,
		CAMERAS = 1,
		OTHER_HARDWARE = 2,
		ACCESSCONTROL = 3,
		USERS = 4,
		GROUPS = 5,
		PROFILES = 6,
		TIMEMANAGEMENT = 7,
		COMPANYCALENDARS = 8,
		ALARMS = 9,
		LAYERS = 10,
		MAPS = 11,
		BUTTONS = 12,
		WEBSITES = 13,
		PATROLS = 14,
		SEQUENCES = 15,
		VIDEOWALLS = 16,
		LPR_GROUPS = 17,
		SERVERS = 18,
        SYSTEM = 19
	}
}
