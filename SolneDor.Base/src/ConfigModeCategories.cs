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
        SYSTEM = 19,
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		Alarms = ALARMS,
		Buttons = BUTTONS,
		EventInterfaces = 20,
		Groups = GROUPS,
		Hardware = 21,
		Layers = LAYERS,
		LPR = 22,
		Maps = MAPS,
		OtherHardware = OTHER_HARDWARE,
		Patrols = PATROLS,
		Profiles = PROFILES,
		Sequences = SEQUENCES,
		Servers = SERVERS,
		Surveillance = 23,
		Systems = SYSTEM,
		Timeframes = 24,
		Users = USERS,
		VideoInputs = 25,
		VideoWalls = VIDEOWALLS,
		WebPages = 26,
	}
}
