namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// What the detailed alarm view shows; None means nothing is shown.
	/// </summary>
	public enum DetailedAlarmviewType
	{
		Live,
		PreAlarmArchiveLoop,
		AlarmArchiveLoop,
		AlarmTimeStillPicture,
		None,
		// Names that callers use beside the ones above take values that no member had.
		Raw,
		PlayCamerasWithEventsAndVideoData,
		PlayAtSourceStartRetryLatest,
		Default,
		DetailedAlarmviewTypeNoDetail = Default,
		Alarm,
		Analytics,
		Recording,
		Previousalarm,
		Triggeralarm,
		Nextalarm
	}
}
