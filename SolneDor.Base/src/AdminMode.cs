namespace SolneDor.Base
{
	/// <summary>
	/// Configmode which are supported by the VMS but the admin account has no rights to use
	/// For example user administration
	/// In addition some special modes which not listed as ConfigMode
	/// </summary>
	public enum AdminMode
	{
		Unknown,
		Cameras,
		Hardware,
		Users,
		Groups,
		Profiles,
		Timneranges,
		CompanyCalendars,
		Alarms,
		Layers,
		Maps,
		Buttons,
		Webpages,
		Patrols,
		Sequences,
		Videowalls,
		LicensePlateGroups,
		Servers,
		System,
		EventInterfaces,
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		ADMIN_ALARM = 20,
		ADMIN_BUTTON = 21,
		ADMIN_CALENDAR = 22,
		ADMIN_CAMERA = 23,
		ADMIN_EVENTINTERFACE = 24,
		ADMIN_GROUP = 25,
		ADMIN_HARDWARE = 26,
		ADMIN_LAYER = 27,
		ADMIN_LICENSE_PLATE_GROUP = 28,
		ADMIN_MAP = 29,
		ADMIN_PATROL = 30,
		ADMIN_PROFILE = 31,
		ADMIN_SEQUENCE = 32,
		ADMIN_SERVER = 33,
		ADMIN_SYSTEM = 34,
		ADMIN_TIMERANGE = 35,
		ADMIN_USER = 36,
		ADMIN_VIDEOWALL = 37,
		ADMIN_WEBPAGE = 38,
		NO_ADMIN_MODE = 39,
	}
}
