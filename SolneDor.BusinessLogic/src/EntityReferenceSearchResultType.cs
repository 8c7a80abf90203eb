namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Kinds of entity that can be found referencing another entity.
	/// </summary>
	public enum EntityReferenceSearchResultType
	{
		AlarmScenario,
		GridLayer,
		Map,
		Patrol,
		Sequence,
		Button,
		VideoServer,
		VideoSource,
		DM,
		VA,
		Group,
		AccessControl,
		AccessPoint,
		EventInterfaceDevice,
		// The names the configuration search lists use for the same kinds.
		Alarm = AlarmScenario,
		UserButton = Button
	}
}
