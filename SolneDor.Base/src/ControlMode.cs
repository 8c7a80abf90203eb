namespace SolneDor.Base
{
	public enum ControlMode
	{
		Unknown,
		VIDEOWALL,
		VOIP,
		BUTTONS,
		PHONE,
		PTZ,
		PATROLS,
		ALARMLIST,
		SYSTEMLIST,
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		Audio = 9,
		Buttons = BUTTONS,
		Control = 10,
		Dispatcher = 11,
		Live = 12,
		SIP = 13,
		VideoWall = VIDEOWALL,
	}
}
