namespace SolneDor.Base
{
	/// <summary>
	/// Enumerates the different type of alarm/event 
	/// </summary>
	public enum ControlALARMMode
	{
		/// <summary>
		/// Unknown type, do not use
		/// </summary>
		Unknown,

		/// <summary>
		/// only alarm list
		/// </summary>
		ALARMLIST = 1,

		/// <summary>
		/// only system list
		/// </summary>
		SYSTEMLIST = 2,

		/// <summary>
		/// a combination of system and alarm
		/// </summary>
		BOTH = 3,
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		ALARM = 4,
		AlarmMode = 5,
		MERGED = 6,
		MergedAlarmSystemList = 7,
		MergedList = 8,
		MergeMode = 9,
		SYSTEM = 10,
		SystemMode = 11,
	}
}
