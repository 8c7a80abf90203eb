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
	}
}
