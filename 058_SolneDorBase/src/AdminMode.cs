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
	}
}
